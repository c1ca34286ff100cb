// Stands in for the paid Aspose.Words, with only the members that HtmlToWord calls.
// Save hands the document's HTML to LibreOffice (soffice) for the real conversion.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Pdf,
        Doc
    }

    public class Document
    {
        internal readonly StringBuilder Html = new StringBuilder();

        public void Save(string fileName, Saving.SaveOptions saveOptions)
        {
            string format = saveOptions.SaveFormat.ToString().ToLowerInvariant();
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string input = Path.Combine(dir, "document.html");
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(input, Html.ToString(), Encoding.UTF8);
                ProcessStartInfo info = new ProcessStartInfo("soffice")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                foreach (string arg in new[] { "--headless", "-env:UserInstallation=file://" + dir + "/profile",
                    "--infilter=HTML (StarWriter)", "--convert-to", format, "--outdir", dir, input })
                {
                    info.ArgumentList.Add(arg);
                }
                string message;
                using (Process soffice = Process.Start(info))
                {
                    message = soffice.StandardOutput.ReadToEnd() + soffice.StandardError.ReadToEnd();
                    soffice.WaitForExit();
                }
                string output = Path.ChangeExtension(input, format);
                if (!File.Exists(output))
                {
                    throw new InvalidOperationException(message.Trim());
                }
                File.Copy(output, fileName, true);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }

    public class DocumentBuilder
    {
        private readonly Document document;

        public DocumentBuilder(Document document)
        {
            this.document = document;
        }

        public void InsertHtml(string html)
        {
            // Only appends the raw text, unlike Aspose.Words, whose InsertHtml parses the HTML
            // into the document's nodes.
            document.Html.Append(html);
        }
    }
}

namespace Aspose.Words.Saving
{
    public class SaveOptions
    {
        public SaveFormat SaveFormat { get; private set; }

        public static SaveOptions CreateSaveOptions(SaveFormat saveFormat)
        {
            // Always returns a plain SaveOptions, unlike Aspose.Words, which returns a subclass
            // for the format, such as PdfSaveOptions.
            return new SaveOptions { SaveFormat = saveFormat };
        }
    }
}
