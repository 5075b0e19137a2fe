// Stand-in for the app's CDN pictures: every .png or .jpg path under /cdn that the state names is served
// as a small PNG drawn here, one colour per path, its size from a "_<w>x<h>" suffix in the name (else 64x64);
// so is a user's avatar (/cdn/useravatar/<id>/avatar_mobile.jpg) where the user has a picture (AvatarUrl).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static class CdnImageEndpoints
    {
        public static void Map(WebApplication app, ServerState state)
        {
            app.MapGet("/cdn/{**path}", (string path) =>
            {
                path = "/cdn/" + path;
                bool named;
                var avatar = Regex.Match(path, @"^/cdn/useravatar/(\d+)/avatar_mobile\.jpg$");
                lock (state.Lock)
                    named = avatar.Success
                        ? state.Array("users").Any(u => (int)u["Id"] == int.Parse(avatar.Groups[1].Value) && !string.IsNullOrEmpty((string)u["AvatarUrl"]))
                        : Names(state.Data, path);
                if (!named || !Regex.IsMatch(path, @"\.(png|jpg)$")) return Results.NotFound();
                var size = Regex.Match(path, @"_(\d+)x(\d+)\.");
                int w = size.Success ? Math.Min(int.Parse(size.Groups[1].Value), 1024) : 64;
                int h = size.Success ? Math.Min(int.Parse(size.Groups[2].Value), 1024) : 64;
                uint hash = path.Aggregate(2166136261u, (a, c) => (a ^ c) * 16777619u);
                return Results.Bytes(Png(w, h, (byte)hash, (byte)(hash >> 8), (byte)(hash >> 16)), "image/png");
            });
        }

        private static bool Names(JsonNode node, string path) => node switch
        {
            JsonObject o => o.Any(p => Names(p.Value, path)),
            JsonArray a => a.Any(n => Names(n, path)),
            JsonValue v => v.TryGetValue(out string s) && s == path,
            _ => false,
        };

        /// <summary>A w x h PNG of one RGB colour.</summary>
        public static byte[] Png(int w, int h, byte r, byte g, byte b)
        {
            var rows = new MemoryStream();
            using (var z = new ZLibStream(rows, CompressionLevel.Fastest, true))
                for (int y = 0; y < h; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < w; x++) z.Write(new[] { r, g, b });
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(w).Concat(BigEndian(h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", rows.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var body = type.Select(c => (byte)c).Concat(data).ToArray();
            s.Write(BigEndian(data.Length));
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var d in body)
            {
                crc ^= d;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            s.Write(BigEndian((int)~crc));
        }

        private static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
