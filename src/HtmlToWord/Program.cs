/*
 * Converts an HTML page or file into a PDF or Word document with Aspose.Words, driven by three
 * command-line arguments: input path or URL, output path, and mode. Mode 1 loads the HTML from a
 * URL through HtmlAgilityPack or from disk and saves a PDF. Mode 2 reads a local file, strips
 * iframes, turns relative image sources into absolute paths and saves a .doc. Both modes first
 * rewrite the HTML text so widths survive the import. The result is reported both as the process
 * exit code and as text on standard output.
 */
using System;
using System.Net;
using System.Net.Security;
using System.IO;
using Aspose.Words;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Aspose.Words.Saving;

namespace HtmlToWord
{
    class Program
    {
          
        // args[0] : inputPath
        // args[1] : outputPath
        // args[2] : mode(1/2)

        [STAThread] // 解决Aspose 线程必须为STA线程问题
        static int Main(string[] args)
        {
            // With the wrong number of arguments, "-1" is printed and -1 returned before any work
            // is done.
            if (args.Length != 3)
            {
                Console.WriteLine("-1");
                return -1;
            }

            // 处理ssl证书验证问题
            try
            {
                //1.支持设置证书TLS
                
                if (args[0].Substring(0, 5) == "https")
                {
                    // The callback accepts a certificate only when there are no SSL policy errors.
                    // It is added only when the input starts with "https". An input shorter than
                    // five characters makes Substring throw, which ends in the -2 path.
                    ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                }
                
                // Any mode other than "1" or "2" does nothing and still reaches the "-0" success
                // exit.
                if(args[2].Equals("1"))
                {
                    //1.http网页文件
                    Document doc = new Document();
                    DocumentBuilder builder = new DocumentBuilder(doc);
                    // Inputs beginning with "http" are fetched over the network. Anything else is
                    // treated as a local file path.
                    if(args[0].Substring(0,4)== "http")
                    {
                        HtmlWeb web = new HtmlWeb();
                        string content = web.Load(args[0]).Text;
                        //去掉img DataSrc
                        content = content.Replace("data-src", "src");

                        //处理宽度过小问题
                        content = System.Text.RegularExpressions.Regex.Replace(content, @"width:(.*?px);", "width:$1!important;");

                        // The preceding regex lazily stops at the first "px;", so "width:30px;"
                        // becomes "width:30px!important;". This line then swaps the full-width
                        // rule for a fixed 545px.
                        content = content.Replace("max-width:100%!important;", "width:545px!important;");

                        builder.InsertHtml(content);
                        // Mode 1 writes PDF, not a Word format, whatever the output file's
                        // extension.
                        doc.Save(args[1], SaveOptions.CreateSaveOptions(SaveFormat.Pdf));
                    }
                    else
                    {
                        //1.1本地文件
                        string content = System.IO.File.ReadAllText(args[0]);

                        //去掉img DataSrc
                        content = content.Replace("data-src", "src");

                        //处理宽度过小问题
                        content = System.Text.RegularExpressions.Regex.Replace(content, @"width:(.*?px);", "width:$1!important;");

                        content = content.Replace("max-width:100%!important;", "width:545px!important;");

                        builder.InsertHtml(content);
                        doc.Save(args[1], SaveOptions.CreateSaveOptions(SaveFormat.Pdf));
                    }
                }
                else if(args[2].Equals("2"))
                {
                    //2.本类html文件
                    Document doc = new Document();
                    DocumentBuilder builder = new DocumentBuilder(doc);
                    string content = System.IO.File.ReadAllText(args[0]);

                    //去掉img DataSrc
                    content = content.Replace("data-src", "src");

                    //本地图片增加完整目录
                    string dirName = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(args[0])) + "/";

                    //去掉iframe
                    content = System.Text.RegularExpressions.Regex.Replace(content, @"<iframe(.*?)</iframe>", "");


                    //处理宽度过小问题
                    content = System.Text.RegularExpressions.Regex.Replace(content, @"width:(.*?px);", "width:$1!important;");

                    //安卓报错 偶宽太宽，silverlgit宽度就小了，上限给500
                    content = content.Replace("max-width:100%!important;", "width:500px!important;");

                    //匹配 src="11111.jpg"

                    Regex regex = new Regex(@"src=""(?!http)([^""]+)""");
                    // The match count only gates the rewrite. The check below inspects just the
                    // first match.
                    MatchCollection matches = regex.Matches(content);
                    if (matches.Count > 0)
                    {
                        Match match = regex.Match(content);
                        if (match.Value.Substring(0,9) != "src=\"http")
                        {
                            //用本地路径替换
                            dirName = dirName.Replace("\\", "/");
                            // Prefixes every non-http src value with the input's folder. For
                            // example, input C:\site\page.html with src="img/a.jpg" becomes
                            // src="C:/site/img/a.jpg" once the backslashes are converted.
                            content = System.Text.RegularExpressions.Regex.Replace(content, @"src=""(?!http)(.*?)""", "src=\"" + dirName + "$1\"");
                        }
                    }

                    builder.InsertHtml(content);
                    // Mode 2 saves in the legacy Word .doc format.
                    doc.Save(args[1], SaveOptions.CreateSaveOptions(SaveFormat.Doc));

                }
                
            }
            catch (Exception e)
            {
                // Any exception in either mode is printed with its message, followed by "-2".
                Console.WriteLine(e.Message);
                Console.WriteLine("-2");
                return -2;
            }

            // The success marker is printed as "-0", while the process returns 0.
            Console.WriteLine("-0");
            return 0;
        }
    }
}
