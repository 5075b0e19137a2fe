/*
 * Builds a flat strip mesh along one route segment. For each frame, a left and a right edge point
 * are placed around the ground point below the camera. Frames whose points are not finite are
 * skipped, and each pair of consecutive valid frames is joined by two triangles. The mesh is
 * shared by a new GameObject's MeshFilter and MeshCollider.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace PeldaRia.AR
{
    public static class ARMeshFactory
    {
        /// <summary>
        /// Rejects points with any NaN or infinite coordinate; such pairs are left out of the
        /// strip.
        /// </summary>
        private static bool IsValidVertex(Vector3 v)
        {
            if (float.IsNaN(v.x) || float.IsInfinity(v.x))
            {
                return false;
            }

            if (float.IsNaN(v.y) || float.IsInfinity(v.y))
            {
                return false;
            }

            if (float.IsNaN(v.z) || float.IsInfinity(v.z))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Arrays are sized as if every frame were valid, so skipped frames leave unused zero
        /// entries at the end of both arrays. An lOffset or rOffset of 0 means the route's own side
        /// offset, and a NaN margin means route.RouteMargin.
        /// </summary>
        public static GameObject CreateTrajectory(ARRoute route, int segment, float lOffset, float rOffset, float margin = float.NaN)
        {
            route.GetSlamSegmentRange(segment, out var from, out var to);
            var segLength = to - from + 1;
            var indices = new int[(segLength - 1) * 3 * 2];
            var vertices = new Vector3[segLength * 2];
            // An invalid first pair is overwritten by the first valid one, and each later pair joins
            // the last stored pair with two triangles.
            CreateVertices(from, route, lOffset, rOffset, out var v1, out var v2, margin);
            vertices[0] = v1;
            vertices[1] = v2;
            var vertexCount = IsValidVertex(v1) && IsValidVertex(v2) ? 2 : 0;
            var indexCount = 0;
            for (int i = from + 1; i <= to; i++)
            {
                CreateVertices(i, route, lOffset, rOffset, out v1, out v2, margin);
                if (IsValidVertex(v1) && IsValidVertex(v2))
                {
                    vertices[vertexCount++] = v1;
                    vertices[vertexCount++] = v2;
                    // A vertexCount of 2 here means this is the first valid pair, so there is no
                    // earlier pair to join yet.
                    if (vertexCount == 2)
                    {
                        continue;
                    }
                    // The previous pair sits at vertexCount − 4 (left) and − 3 (right), and this
                    // pair at − 2 and − 1. Example: after the second pair, vertexCount 4 gives
                    // triangles 1, 0, 3 and 0, 2, 3.
                    indices[indexCount++] = vertexCount - 3;
                    indices[indexCount++] = vertexCount - 4;
                    indices[indexCount++] = vertexCount - 1;
                    indices[indexCount++] = vertexCount - 4;
                    indices[indexCount++] = vertexCount - 2;
                    indices[indexCount++] = vertexCount - 1;
                }
            }

            // 32-bit indices allow segments with more than 65535 vertices.
            var mesh = new Mesh
            {
                vertices = vertices,
                indexFormat = IndexFormat.UInt32
            };
            mesh.SetIndices(indices, MeshTopology.Triangles, 0);

            var obj = new GameObject($"Segment {segment}", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            obj.GetComponent<MeshFilter>().sharedMesh = mesh;
            obj.GetComponent<MeshCollider>().sharedMesh = obj.GetComponent<MeshFilter>().sharedMesh;
            return obj;
        }

        private static void CreateVertices(int frame, ARRoute route, float lOffset, float rOffset, out Vector3 left,
            out Vector3 right, float margin = float.NaN)
        {
            Quaternion lookAtCenter = route.GetTrajectoryOrientationAt(frame);
            // Ground point under the camera: the camera position moved down by CameraHeight along
            // the trajectory's up axis.
            Vector3 center = route.GetCameraPositionAt(frame) - lookAtCenter * Vector3.up * route.CameraHeight;

            if (lOffset == 0)
            {
                lOffset = route.GetLeftSideOffset(frame);
            }

            if (float.IsNaN(margin))
            {
                lOffset += route.RouteMargin;
            }
            else
            {
                lOffset += margin;
            }

            left = center + lookAtCenter * Vector3.left * lOffset;

            if (rOffset == 0)
            {
                rOffset = route.GetRightSideOffset(frame);
            }

            if (float.IsNaN(margin))
            {
                rOffset += route.RouteMargin;
            }
            else
            {
                rOffset += margin;
            }

            right = center - lookAtCenter * Vector3.left * rOffset;

            // Both edges take the centre's height, so the strip is level across its width.
            left.y = right.y = center.y;
        }
    }
}
