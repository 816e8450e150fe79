// Plain stand-in for Aspose.Words, a paid document renderer that cannot be had here. It keeps the
// two members MiroVan calls: Document(path) opens a file, and Save(path, SaveFormat.Pdf) writes a
// valid one-page PDF (blank: no Word layout is rendered).
using System;
using System.IO;
using System.Text;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Pdf
    }

    public class Document
    {
        private readonly string _sourcePath;

        public Document(string fileName)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("No such document", fileName);
            _sourcePath = fileName;
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new int[objects.Length];
            for (var i = 0; i < objects.Length; i++)
            {
                offsets[i] = pdf.Length;
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            File.WriteAllText(fileName, pdf.ToString(), Encoding.ASCII);
        }
    }
}
