using System;
using System.Collections.Generic;
using System.IO;

namespace CyvaZa.Services
{
    /// <summary>
    /// Content type of an uploaded file, taken from its extension.
    /// </summary>
    public static class Mime
    {
        /// <summary>
        /// Keys compare case-insensitively, so "photo.JPG" maps to image/jpeg.
        /// </summary>
        static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".png", "image/png" }, { ".gif", "image/gif" },
            { ".mp4", "video/mp4" }, { ".mpeg", "video/mpeg" }, { ".mpg", "video/mpeg" }, { ".avi", "video/x-msvideo" }, { ".webm", "video/webm" },
            { ".mp3", "audio/mpeg" }, { ".m4a", "audio/mp4" }, { ".wav", "audio/wav" },
            { ".pdf", "application/pdf" }, { ".txt", "text/plain" }, { ".zip", "application/zip" },
            { ".doc", "application/msword" }, { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { ".xls", "application/vnd.ms-excel" }, { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { ".ppt", "application/vnd.ms-powerpoint" }, { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
        };

        public static string GetMimeType(string fileName)
        {
            // A null name is treated as empty. A name with no extension or an unlisted one, such
            // as "notes.md", gets application/octet-stream.
            return Types.TryGetValue(Path.GetExtension(fileName ?? ""), out var type) ? type : "application/octet-stream";
        }
    }
}
