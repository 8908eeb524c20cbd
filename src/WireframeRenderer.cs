/*
 * Draws the object's mesh as a gizmo wireframe in wireColor, using the MeshFilter's mesh and
 * otherwise the SkinnedMeshRenderer's.
 */
using UnityEngine;
using UnityEngine.Playables;

[ExecuteInEditMode]
public class WireframeRenderer : MonoBehaviour
{
    public Color wireColor = Color.green;

    private void OnDrawGizmos()
    {
        Gizmos.color = wireColor;

        MeshFilter meshFilter = GetComponent<MeshFilter>();
        SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();

        Mesh mesh = null;

        if (meshFilter != null)
        {
            mesh = meshFilter.sharedMesh;
        }
        else if (skinnedMeshRenderer != null)
        {
            mesh = skinnedMeshRenderer.sharedMesh;
        }

        if (mesh != null)
        {
            // Uses localScale, so a parent's scale is not applied; a skinned mesh is drawn in its
            // undeformed shape.
            Gizmos.DrawWireMesh(mesh, transform.position, transform.rotation, transform.localScale);
        }
    }
}
