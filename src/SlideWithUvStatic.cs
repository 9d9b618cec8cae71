/*
 * Slides an object across its own width while scrolling its main texture, painting it in from the
 * left and out to the right. ReInit must come first: it records the rest position, width and
 * material, parks the object one width to the left and offsets the texture by -1.
 */
using UnityEngine;
using System.Collections;

public class SlideWithUvStatic : MonoBehaviour
{
    public event System.Action onPaintDone;

    private Vector3 startPosition;
    private float width;
    private Material material;
    private Material startMaterial;

    public void ReInit()
    {
        startPosition = transform.localPosition;
        startMaterial = renderer.material;

        // ref transform.localScale: The additional scale factor of the Mesh.
        width = transform.localScale.x;

        transform.localPosition = new Vector3(startPosition.x - width, startPosition.y, startPosition.z);

        material = renderer.material;
        material.SetTextureOffset("_MainTex", new Vector2(-1f, 0f));

        renderer.enabled = true;
    }

    public void PaintIn(float duration)
    {
        gameObject.SetActive(true);
        StartCoroutine(DoPaint(duration, true));
    }

    public void SetIn()
    {
        StopAllCoroutines();
        transform.localPosition = startPosition;
        material.SetTextureOffset("_MainTex", new Vector2(0f, 0f));
    }
    public void PaintOut(float duration)
    {
        StartCoroutine(DoPaint(duration, false));
    }

    private IEnumerator DoPaint(float duration, bool paintIn)
    {
        float time = 0;
        while (time < duration)
        {
            // Paint-in runs the offset from 0 to 1 and paint-out from 1 to 2; with width 2 and
            // offset 0.5 the object sits one unit left of its rest position.
            float offset = Mathf.Lerp(paintIn ? 0f : 1f, paintIn ? 1f : 2f, time / duration);
            material.SetTextureOffset("_MainTex", new Vector2(-1f + offset, 0f));

            transform.localPosition = new Vector3(startPosition.x - width + offset*width, startPosition.y, startPosition.z);
            yield return null;
            time += Time.deltaTime;
        }

        if (onPaintDone != null)
        {
            onPaintDone();
        }

        // Only after a paint-out is the object reset and hidden, once onPaintDone has been raised.
        if (!paintIn)
        {
            renderer.material = startMaterial;
            transform.localPosition = startPosition;
            renderer.enabled = false;
        }
    }
}
