// Stand-in for the app's CDN route videos: each video a route lists (its path under /cdn) is served as
// a generated video of the listed size, slowly, with byte ranges, as the installers are; an AR route's
// AR data (its camera path along the video and its objects) is made from the route's points.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static class RouteVideoEndpoints
    {
        private static readonly DateTimeOffset Published = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);

        public static void Map(WebApplication app, ServerState state)
        {
            app.MapGet("/cdn/routes/{id:int}/video/{file:regex(\\.mp4$)}", (int id, string file) =>
            {
                lock (state.Lock)
                {
                    var route = state.Array("routes").FirstOrDefault(r => (int)r["id"] == id);
                    var video = route?["videos"]?.AsArray().FirstOrDefault(v => (string)v["path"] == $"routes/{id}/video/{file}");
                    return video == null
                        ? Results.NotFound()
                        : Results.File(new VideoStream((long)video["size"], Frames(route)), "video/mp4",
                            lastModified: Published, enableRangeProcessing: true);
                }
            });

            // Gzipped JSON as the app's ARData reads it: a camera point a video frame, along the route
            // at its altitude 1.5 m up and pitched with its slope, the road 3 m to each side; a box
            // beside the road at each split.
            app.MapGet("/cdn/routes/{id:int}/ar/ardata.json.gz", (int id) =>
            {
                lock (state.Lock)
                {
                    var route = state.Array("routes").FirstOrDefault(r => (int)r["id"] == id && (bool)r["supportsar"]);
                    if (route == null)
                        return Results.NotFound();
                    var frames = Frames(route);
                    var length = (double)route["length"];
                    JsonArray Each(Func<double, JsonNode> point) =>
                        new JsonArray(Enumerable.Range(0, frames).Select(i => point(length * i / (frames - 1))).ToArray());
                    JsonObject Vector(double x, double y, double z) => new JsonObject { ["x"] = x, ["y"] = y, ["z"] = z };
                    var data = new JsonObject
                    {
                        ["Route"] = new JsonObject
                        {
                            ["CameraPositions"] = Each(d => Vector(0, Math.Round(UpdateEndpoints.Altitude(route, d) + 1.5, 3), Math.Round(d, 3))),
                            ["CameraRotations"] = Each(d =>
                            {
                                var pitch = -Math.Atan(UpdateEndpoints.Slope(route, d)) / 2;
                                return new JsonObject { ["x"] = Math.Round(Math.Sin(pitch), 5), ["y"] = 0, ["z"] = 0, ["w"] = Math.Round(Math.Cos(pitch), 5) };
                            }),
                            ["LeftSideOffsets"] = Each(d => 3), ["RightSideOffsets"] = Each(d => 3),
                            ["SlamSegments"] = new JsonArray(0), ["CameraHeight"] = 1.5, ["RouteMargin"] = 0.5, ["RiderScale"] = 1,
                        },
                        ["Objects"] = new JsonArray(UpdateEndpoints.Splits(route).Select(d => (JsonNode)new JsonObject
                        {
                            ["Type"] = 0, ["Distance"] = d, ["Position"] = Vector(4, 0.5, 0), ["Rotation"] = Vector(0, 0, 0), ["Scale"] = Vector(1, 1, 1)
                        }).ToArray()),
                        ["Panoramas"] = new JsonArray(),
                    };
                    var bytes = new MemoryStream();
                    using (var gzip = new GZipStream(bytes, CompressionLevel.Fastest))
                        gzip.Write(System.Text.Encoding.UTF8.GetBytes(data.ToJsonString()));
                    return Results.File(bytes.ToArray(), "application/gzip");
                }
            });
        }

        /// <summary>
        /// A route's videos all hold as many frames (29.97 a second) as its smallest one holds at 64x32,
        /// the larger ones in wider frames; its video points end at the last of them.
        /// </summary>
        public static int Frames(JsonNode route) =>
            (int)Math.Max(2, ((route["videos"]?.AsArray().Select(v => (long)v["size"]).DefaultIfEmpty(0).Min() ?? 0) - VideoStream.HeaderOf(64).Length) / VideoStream.FrameBytesOf(64));

        /// <summary>
        /// YUV4MPEG2 (raw 4:2:0 frames, which FFmpeg reads whatever the file's name), the frames 32 high
        /// and as wide (a multiple of 4, 64 to 1920) as the length lets them be, at 29.97 fps; zeros after
        /// the last frame. Frame n shows n in base 8 as four vertical stripes, the most significant digit
        /// left, with luma 16 + 28 x digit on grey chroma.
        /// </summary>
        private sealed class VideoStream : UpdateEndpoints.InstallerStream
        {
            private const string FrameHeader = "FRAME\n";
            private readonly string header;
            private readonly int width, luma, frameBytes, frames;

            public VideoStream(long length, int frames) : base(length)
            {
                width = (int)Math.Clamp(((length - HeaderOf(64).Length) / frames - FrameHeader.Length) / 48 / 4 * 4, 64, 1920);
                header = HeaderOf(width);
                luma = width * 32;
                frameBytes = FrameBytesOf(width);
                this.frames = frames;
            }

            public static string HeaderOf(int width) => $"YUV4MPEG2 W{width} H32 F30000:1001 Ip A1:1 C420jpeg\n";

            public static int FrameBytesOf(int width) => FrameHeader.Length + width * 32 * 3 / 2;

            protected override byte At(long position)
            {
                if (position < header.Length)
                    return (byte)header[(int)position];
                var frame = (position - header.Length) / frameBytes;
                var offset = (int)((position - header.Length) % frameBytes) - FrameHeader.Length;
                if (frame >= frames)
                    return 0;
                if (offset < 0)
                    return (byte)FrameHeader[offset + FrameHeader.Length];
                return offset < luma ? (byte)(16 + 28 * (frame >> 3 * (3 - offset % width * 4 / width) & 7)) : (byte)128;
            }
        }
    }
}
