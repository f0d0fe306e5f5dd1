/*
 * Scrolls the background material's main texture vertically each frame, scaling the drag-scroll
 * offset by scrollSpeed over the mesh's local height.
 */
using UnityEngine;

public class ScrollingMenuBackground : MonoBehaviour
{
    public Renderer backgroundRenderer;
    public float scrollSpeed = 1f;

    public UIDragScroll dragScroll;


    private void LateUpdate()
    {
       
        float scrollY = dragScroll.GetCurrentScrollPosition().y;

        backgroundRenderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector3(0f, scrollSpeed * -scrollY / backgroundRenderer.GetComponent<MeshFilter>().sharedMesh.bounds.size.y));
    }
}
