// Stand-in for UnityEngine.WWWForm (Unity engine): fields and files of a form, encoded as
// application/x-www-form-urlencoded, or as multipart/form-data once a file is added.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<(string name, byte[] content, string fileName, string mimeType)> fields =
            new List<(string, byte[], string, string)>();
        private readonly string boundary = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);
        private bool containsFiles;

        public void AddField(string fieldName, string value)
        {
            fields.Add((fieldName, Encoding.UTF8.GetBytes(value), null, "text/plain; charset=\"utf-8\""));
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        /// <summary>The Content-Type header that goes with data.</summary>
        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = containsFiles ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
        };

        /// <summary>The encoded body.</summary>
        public byte[] data
        {
            get
            {
                var body = new MemoryStream();
                if (!containsFiles)
                {
                    for (int i = 0; i < fields.Count; i++)
                    {
                        string pair = (i > 0 ? "&" : "") + WebUtility.UrlEncode(fields[i].name) + "=" +
                            WebUtility.UrlEncode(Encoding.UTF8.GetString(fields[i].content));
                        Write(body, pair);
                    }
                    return body.ToArray();
                }
                foreach (var part in fields)
                {
                    Write(body, "--" + boundary + "\r\n");
                    string disposition = "Content-Disposition: form-data; name=\"" + part.name + "\"";
                    if (part.fileName != null) disposition += "; filename=\"" + part.fileName + "\"";
                    Write(body, disposition + "\r\nContent-Type: " + part.mimeType + "\r\n\r\n");
                    body.Write(part.content, 0, part.content.Length);
                    Write(body, "\r\n");
                }
                Write(body, "--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
