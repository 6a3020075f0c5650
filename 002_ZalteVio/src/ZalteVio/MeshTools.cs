/*
 * Builds flat procedural meshes for the engine.
 */
using UnityEngine;

namespace ZalteVio
{
    public static class MeshTools
    {
        /// <summary>
        /// A flat grid of quads in the xy plane, centred on offset: (countX + 1) * (countY + 1) vertices, row by row
        /// from the bottom, uvs from 0 to 1.
        /// </summary>
        public static Mesh CreatePlane(Vector2 offset, Vector2 size, int countX, int countY)
        {
            var vertices = new Vector3[(countX + 1) * (countY + 1)];
            var uvs = new Vector2[vertices.Length];
            var triangles = new int[countX * countY * 6];

            for (int y = 0; y <= countY; y++)
            {
                for (int x = 0; x <= countX; x++)
                {
                    int i = y * (countX + 1) + x;
                    // Float division: countX 4 gives u = 0, 0.25, 0.5, 0.75, 1; a count of 0
                    // divides by zero.
                    uvs[i] = new Vector2((float)x / countX, (float)y / countY);
                    // The uv is stretched over size around offset, so u 0 lands at offset.x -
                    // size.x / 2 and u 1 at offset.x + size.x / 2.
                    vertices[i] = new Vector3(offset.x + (uvs[i].x - 0.5f) * size.x, offset.y + (uvs[i].y - 0.5f) * size.y, 0f);
                }
            }

            int t = 0;
            for (int y = 0; y < countY; y++)
            {
                for (int x = 0; x < countX; x++)
                {
                    int i = y * (countX + 1) + x;
                    // Two triangles per cell, where i + countX + 1 is the vertex above i: (i,
                    // above, right) and (right, above, above-right), both wound clockwise seen
                    // from negative z, which the engine draws as the front face.
                    triangles[t++] = i;
                    triangles[t++] = i + countX + 1;
                    triangles[t++] = i + 1;
                    triangles[t++] = i + 1;
                    triangles[t++] = i + countX + 1;
                    triangles[t++] = i + countX + 2;
                }
            }

            var mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
