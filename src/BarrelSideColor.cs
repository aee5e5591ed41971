/*
 * Colors one side of a barrel. The first SetColor shows the renderer and clones this object under
 * the same parent. It then scales the clone up with a tween and turns off the clone's own scaling
 * animation. Later calls only retint both renderers. A pure red color marks the side as bad. Reset
 * destroys the clone, clears both flags, tints white and hides the renderer.
 */
using UnityEngine;

public class BarrelSideColor : MonoBehaviour
{
    public bool IsColored;
    private Material material;
    private MeshRenderer _renderer;

    void Awake()
    {
        _renderer = GetComponent<MeshRenderer>();
    }

    public void Reset()
    {
        if (_child != null)
        {
            Destroy(_child);
        }
        IsColored = false;
        _renderer.material.SetColor("_Tint", Color.white);
        _renderer.enabled = false;
        IsBad = false;
    }

    private GameObject _child;
    public bool IsBad;

    public void SetColor(Color color)
    {
        // Exact equality with Color.red, so near-red colors do not mark the side as bad.
        if (color == Color.red)
        {
            IsBad = true;
        }
        if (!IsColored)
        {
            _renderer.enabled = true;
            _child = Instantiate(this.gameObject, transform.parent);

            material = _child.GetComponent<MeshRenderer>().material;
            var scale = _child.transform.localScale;
            // Only x and y are set to 1.7; z keeps the copied value.
            scale.x = scale.y = 1.7f;
            _child.GetComponent<BarrelSideAnimation>().ShouldScale = false;
            LeanTween.cancel(_child);
            LeanTween.scale(_child, scale, 0.2f).setEaseOutBack();
            IsColored = true;
        }
        if (material != null)
        {
            material.SetColor("_Tint", color);
            _renderer.material.SetColor("_Tint", color);
        }
    }
}
