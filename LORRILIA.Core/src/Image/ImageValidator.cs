using System;
using System.Drawing;
using System.IO;
using System.Net;
using LORRILIA.Core.Helper.Xml;

namespace LORRILIA.Core.Image
{
    /// <summary>
    /// Check if a file it's a valid image file
    /// </summary>
    public class ImageValidator
    {
        /// <summary>
        /// Check if the image is a valid image
        /// </summary>
        /// <param name="filePath">path of an image</param>
        /// <returns>True if it's a valid image, false if not</returns>
        public static bool IsValidImage(string filePath)
        {
            var extension = Path.GetExtension(filePath);
            if (string.IsNullOrEmpty(extension))
                return false;

            var isValid = false;
            // Checks for lowercase and uppercase letters 
            switch (extension.ToLower())
            {
                case ".svg":
                    isValid = IsValidSvg(filePath);
                    break;
                case ".bmp":
                case ".gif":
                case ".jpeg":
                case ".jpg":
                case ".png":
                case ".tiff":
                case ".tif":
                    if (filePath.StartsWith("http"))
                        isValid = IsValidWebRaster(filePath);
                    else
                        isValid = IsValidLocalRaster(filePath);
                    break;

            }

            return isValid;

        }

        /// <summary>
        /// Check if an svg is valid
        /// </summary>
        /// <param name="filePath">The file path of svg</param>
        /// <returns>True if its valid, false if not </returns>
        public static bool IsValidSvg(string filePath)
        {
            var isValidSvg = false;
            var xmlDoc = GetImageXml(filePath);
            if (xmlDoc != null && xmlDoc["svg"] != null)
            {
                var xmlSvg = xmlDoc["svg"].InnerXml;
                if (!string.IsNullOrEmpty(xmlSvg))
                {
                    isValidSvg = true;
                }
            }

            return isValidSvg;
        }
        
        /// <summary>
        /// Validate if the raster image is valid in the local filesystem
        /// </summary>
        /// <param name="filePath">The path of the image</param>
        /// <returns>True if it's valid, false if not</returns>
        public static bool IsValidLocalRaster(string filePath)
        {
            bool isValid = false;
            // Try to open the file as an image
            try
            {
                using (var img = System.Drawing.Image.FromFile(filePath))
                {
                    isValid = true;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
                // If any error that image is not valid
            }
            return isValid;
        }

        /// <summary>
        /// Validate if the raster image is valid in the internet
        /// </summary>
        /// <param name="url">URL of the image</param>
        /// <returns>True if it's valid, false if not</returns>
        public static bool IsValidWebRaster(string url)
        {
            bool isValid = false;
            try
            {
                using(var webClient = new WebClient())
                {
                    byte[] data = webClient.DownloadData(url);
                    using (var stream = new MemoryStream(data))
                    {
                        using (var img = System.Drawing.Image.FromStream(stream))
                        {
                            isValid = true;
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
                // If any error that image is not valid
            }
            return isValid;
        }

        /// <summary>
        /// Return an XmlDocument from a file path
        /// </summary>
        /// <param name="filePath">Path of file</param>
        /// <returns>The xmlDocument of image</returns>
        private static SafeXmlDocument GetImageXml(string filePath)
        {
            SafeXmlDocument xDoc = null;

            if (File.Exists(filePath))
            {
                xDoc = new SafeXmlDocument();

                try
                {
                    xDoc.Load(filePath);
                }
                catch
                {
                    xDoc = null;
                    Logger.GetInstance().Error("It was not possible to open svg image in ", filePath);
                }
            }

            return xDoc;
        }
    }
}
