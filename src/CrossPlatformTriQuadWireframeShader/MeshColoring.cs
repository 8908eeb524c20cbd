#if UNITY_IPHONE && UNITY_2019_0

#else
using UnityEngine;

namespace CrossPlatformTriQuadWireframeShader
{
    public class MeshColoring : MonoBehaviour
    {
        public enum MeshType
        {
            Mesh = 0,
            SkinnedMesh = 1
        }

        private Color[] colors = {
        Color.red,
        Color.green,
        Color.blue
        };

        public MeshType meshType; // Your original meshfilter type enum
        public bool isQuad; // Assuming every triangle is part of a quad

        void Start()
        {
            Mesh mesh = null;
            BoneWeight[] boneWeights = null;
            Matrix4x4[] bindPoses = null;

            // Access the mesh based on the type
            if (meshType == MeshType.Mesh)
            {
                // Normal mesh
                MeshFilter meshFilter = GetComponent<MeshFilter>();
                if (meshFilter != null) { mesh = meshFilter.sharedMesh; }
            }
            else if (meshType == MeshType.SkinnedMesh)
            {
                // Skinned mesh
                SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
                if (skinnedMeshRenderer != null)
                {
                    mesh = skinnedMeshRenderer.sharedMesh;
                    boneWeights = mesh.boneWeights;
                    bindPoses = mesh.bindposes;
                }
            }

            // Check if a mesh was found
            if (mesh == null)
            {
                Debug.LogError("No mesh found on the object!");
                return;
            }

            // Create a new mesh with unique vertices
            Mesh uniqueMesh = CreateMeshWithUniqueVertices(mesh, boneWeights);

            // Apply graph coloring to the unique mesh
            uniqueMesh.colors = ApplyGraphColoring(uniqueMesh);

            // Recalculate normals
            uniqueMesh.RecalculateNormals();

            //for some reason wireshader doesn't work for skinned mesh if I don't re-set the bind pose information on the new mesh, and apply the new mesh to the skinnedMeshRenderer
            if (meshType == MeshType.SkinnedMesh && boneWeights != null && bindPoses != null)
            {
                uniqueMesh.bindposes = bindPoses; // Ensure bind poses are set
                SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
                if (skinnedMeshRenderer != null) { skinnedMeshRenderer.sharedMesh = uniqueMesh; } // Apply the mesh with bone weights
            }
            //for normal mesh re-assign it back to mesh filter
            else if (meshType == MeshType.Mesh)
            {
                MeshFilter meshFilter = GetComponent<MeshFilter>();
                if (meshFilter != null) { meshFilter.mesh = uniqueMesh; }
            }
        }

        private Mesh CreateMeshWithUniqueVertices(Mesh originalMesh, BoneWeight[] originalBoneWeights)
        {
            int[] originalTriangles = originalMesh.triangles;
            Vector3[] originalVertices = originalMesh.vertices;
            Vector2[] originalUVs = originalMesh.uv;

            Vector3[] uniqueVertices = new Vector3[originalTriangles.Length];
            Vector2[] uniqueUVs = new Vector2[originalTriangles.Length];
            int[] uniqueTriangles = new int[originalTriangles.Length];
            BoneWeight[] uniqueBoneWeights = null;
            if (originalBoneWeights != null && originalBoneWeights.Length > 0)
            {
                uniqueBoneWeights = new BoneWeight[originalTriangles.Length];
            }

            for (int i = 0; i < originalTriangles.Length; i++)
            {
                int originalIndex = originalTriangles[i];
                uniqueVertices[i] = originalVertices[originalIndex];

                if (originalUVs.Length > 0)
                {
                    uniqueUVs[i] = originalUVs[originalIndex];
                }

                uniqueTriangles[i] = i;

                if (uniqueBoneWeights != null)
                {
                    uniqueBoneWeights[i] = originalBoneWeights[originalIndex];
                }
            }

            Mesh uniqueMesh = new Mesh();
            // 16-bit indices reach only 65535 vertices; over 21845 triangles need 32-bit ones.
            if (uniqueVertices.Length > 65535) { uniqueMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32; }
            uniqueMesh.vertices = uniqueVertices;
            uniqueMesh.triangles = uniqueTriangles;
            if (originalUVs.Length > 0)
            {
                uniqueMesh.uv = uniqueUVs;
            }
            if (uniqueBoneWeights != null)
            {
                uniqueMesh.boneWeights = uniqueBoneWeights;
            }

            return uniqueMesh;
        }

        Color[] ApplyGraphColoring(Mesh mesh)
        {
            int vertexCount = mesh.vertexCount;

            int[] triangles = mesh.triangles;
            Vector3[] vertices = mesh.vertices;

            Color[] vertexColors = new Color[vertexCount];

            int[] colorAssignments = new int[vertexCount];
            for (int i = 0; i < colorAssignments.Length; i++)
            {
                colorAssignments[i] = -1; // -1 means not assigned
            }

            for (int vertexIndex = 0; vertexIndex < vertexCount; vertexIndex++)
            {
                bool[] colorsUsed = { true, true, true }; // Assuming only three colors: red, green, blue

                for (int j = 0; j < triangles.Length; j += 3)
                {
                    int tri1 = triangles[j + 0];
                    int tri2 = triangles[j + 1];
                    int tri3 = triangles[j + 2];

                    if (tri1 == vertexIndex || tri2 == vertexIndex || tri3 == vertexIndex)
                    {
                        if (tri1 != vertexIndex && colorAssignments[tri1] != -1)
                        {
                            colorsUsed[colorAssignments[tri1]] = false;
                        }

                        if (tri2 != vertexIndex && colorAssignments[tri2] != -1)
                        {
                            colorsUsed[colorAssignments[tri2]] = false;
                        }

                        if (tri3 != vertexIndex && colorAssignments[tri3] != -1)
                        {
                            colorsUsed[colorAssignments[tri3]] = false;
                        }
                    }
                }

                for (int colorIndex = 0; colorIndex < colorsUsed.Length; colorIndex++)
                {
                    if (colorsUsed[colorIndex])
                    {
                        colorAssignments[vertexIndex] = colorIndex;
                        vertexColors[vertexIndex] = colors[colorIndex];
                        break;
                    }
                }
            }

            if (isQuad)
            {
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    int vertexIndex0 = triangles[i];
                    int vertexIndex1 = triangles[i + 1];
                    int vertexIndex2 = triangles[i + 2];

                    Vector3 v0 = vertices[vertexIndex0];
                    Vector3 v1 = vertices[vertexIndex1];
                    Vector3 v2 = vertices[vertexIndex2];

                    // Calculate the lengths of the triangle edges
                    float edgeLength0 = Vector3.Distance(v1, v2);
                    float edgeLength1 = Vector3.Distance(v0, v2);
                    float edgeLength2 = Vector3.Distance(v0, v1);

                    // Determine the dominant edge
                    Vector3 quadColor = Vector3.zero; // Default color
                    if (edgeLength2 > edgeLength0 && edgeLength2 > edgeLength1)
                    {
                        quadColor = new Vector3(0, 0, 1); // Blue for the diagonal (z)
                    }
                    else if (edgeLength1 > edgeLength0 && edgeLength1 > edgeLength2)
                    {
                        quadColor = new Vector3(0, 1, 0); // Green for the vertical edge (y)
                    }
                    else if (edgeLength0 > edgeLength1 && edgeLength0 > edgeLength2)
                    {
                        quadColor = new Vector3(1, 0, 0); // Red for the horizontal edge (x)
                    }

                    // Assign the color to all vertices of the triangle
                    vertexColors[vertexIndex0] += new Color(quadColor.x, quadColor.y, quadColor.z);
                    vertexColors[vertexIndex1] += new Color(quadColor.x, quadColor.y, quadColor.z);
                    vertexColors[vertexIndex2] += new Color(quadColor.x, quadColor.y, quadColor.z);
                }
            }

            return vertexColors;
        }
    }
}
#endif
