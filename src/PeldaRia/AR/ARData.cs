/*
 * Bundles the route, static objects and panoramas of one AR view and converts them to and from
 * gzip-compressed JSON, using a different JSON library for saving, for byte loading and for file
 * loading.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using PeldaRia.Maths;
using fastJSON;
using Mapbox.Json;
using PeldaRia.Utils;
using UnityEngine;

namespace PeldaRia.AR
{
    /// <summary>
    /// This class holds multiple AR objects to show in a view, such as route,
    /// static 3D models and panoramas.
    /// </summary>
    [Serializable]
    public class ARData
    {
        //
        // Serializable fields.
        //
        public ARRouteData Route;
        public ARObjectData[] Objects;
        public ARPanoramaData[] Panoramas;

        /// <summary>
        /// Pairs with LoadFromByteData: fastJSON writes the text here, and Unity's JsonUtility
        /// reads it back there.
        /// </summary>
        public byte[] SaveToByteData()
        {
            return EncoderUtils.ToGzipBytes(JSON.ToJSON(this));
        }

        public static ARData LoadFromByteData(byte[] data)
        {
            return JsonUtility.FromJson<ARData>(EncoderUtils.UncompressGzipToString(data));
        }

        public static ARData LoadFromFile(string path)
        {
            // The converter is registered before Deserialize so that it takes part in reading
            // vector values.
            JsonSerializer serializer = new JsonSerializer();
            serializer.Converters.Add(new VectorDataConverter());
            // Decompressed text is streamed straight into the JSON reader, so the whole file is
            // never held as one string.
            using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read))
            using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress))
            using (StreamReader streamReader = new StreamReader(gzipStream))
            using (JsonTextReader reader = new JsonTextReader(streamReader))
            {
                return serializer.Deserialize<ARData>(reader);
            }
        }
    }
}
