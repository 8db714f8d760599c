using System;
using System.IO;
using Newtonsoft.Json;

namespace Eldavel.Mobile.Shared
{
    /// <summary>
    /// Helpers for JSON, SQL literals, arrays and stored pictures.
    /// </summary>
    public static class Extensions
    {
        private const string SQLNULL = "null";

        /// <summary>
        /// The request body sent to the API.
        /// </summary>
        public static string ConvertToJson(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// For logging: never throws, falls back to ToString.
        /// </summary>
        public static string ToJson(this object value)
        {
            try
            {
                return JsonConvert.SerializeObject(value);
            }
            catch (Exception)
            {
                return value?.ToString();
            }
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Returns a copy without the element at index; an index outside the array returns the
        /// array unchanged.
        /// </summary>
        public static T[] RemoveAt<T>(this T[] array, int index)
        {
            if (index < 0 || index >= array.Length)
            {
                return array;
            }

            var result = new T[array.Length - 1];
            Array.Copy(array, 0, result, 0, index);
            Array.Copy(array, index + 1, result, index, array.Length - index - 1);
            return result;
        }

        /// <summary>
        /// Doubles single quotes so the text stays inside an SQL literal; null stays null.
        /// </summary>
        public static string OverrideSingleQuote(this string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// The value as SQL text, or null for no value.
        /// </summary>
        public static string DefaultSql(this object value)
        {
            return value?.ToString() ?? SQLNULL;
        }

        public static string GetImagePath(this string fileName)
        {
            return Path.Combine(AppSettings.PicturesPath, fileName);
        }

        /// <summary>
        /// The file's bytes as base64, or null when the file is missing.
        /// </summary>
        public static string ConvertPictureToBase64(this string path)
        {
            return File.Exists(path) ? Convert.ToBase64String(File.ReadAllBytes(path)) : null;
        }
    }
}
