/*
 * Scrolls and bobs one ocean layer and fades its colour between a base and a darkened tint.
 * WavesController drives it each frame through _Update or _UpdateTransition with a shared phase.
 * Awake captures the starting position, texture offset and material colour that these methods work
 * from. ChangeColor tweens the material colour through DOTween.
 */
using UnityEngine;
using DG.Tweening;

public class WaveLayerController : MonoBehaviour
{
    public MeshRenderer waveMeshRenderer;

    MeshRenderer waveMeshRendererLeft;
    MeshRenderer waveMeshRendererRight;

    Transform waveMeshRendererTransform;
    Transform waveMeshRendererLeftTransform;
    Transform waveMeshRendererRightTransform;

    Transform myTransform;
    Vector3 initialPos;
    public bool shouldTint;
    Color baseColor;
    Color tintColor;
    /// <summary>
    /// Blend factor toward black for the tint: base (1, 0.5, 0, 1) gives tint (0.3, 0.15, 0, 1),
    /// with alpha staying at 1.
    /// </summary>
    public const float TINT_COLOR_SCALE = .3f;

    Tweener currentTweener;
    Tweener currentTweenerLeft;
    Tweener currentTweenerRight;

    Vector3 waveMeshLocalPosition;

    float waveMeshWidth;

    string mainTextName = "_MainTex";
    public float verticalMovement = .2f;
    public float maxSpeed = 3;
    public float transitionSpeed = -1;

    /// <summary>
    /// Only x is changed after Awake; y keeps the material's original offset.
    /// </summary>
    Vector2 currentOffset = Vector2.zero;

    private void Awake()
    {
        this.myTransform = this.transform;
        initialPos = this.myTransform.position;

        this.currentOffset = this.waveMeshRenderer.material.GetTextureOffset(this.mainTextName);
        this.baseColor = this.waveMeshRenderer.material.color;
        this.tintColor = Color.Lerp(Color.black, baseColor, TINT_COLOR_SCALE);
    }

    /// <summary>
    /// Scrolls the texture at a speed set by the ship's relative angle and bobs the layer
    /// vertically around its starting position.
    /// </summary>
    public void _Update(float relativeAngle, float phase)
    {
        // A paused frame leaves both the scroll and the bob unchanged.
        if (Time.deltaTime == 0)
        {
            return;
        }

        // E.g. relativeAngle 0.5, maxSpeed 3 and a 0.02 s frame move the offset by 0.03 texture
        // widths; the sign of relativeAngle sets the direction.
        float angle = this.currentOffset.x - relativeAngle * maxSpeed * Time.deltaTime;
        // C# remainder keeps the sign, so the offset stays between −1 and 1 and wraps on a whole
        // texture repeat, which looks identical.
        angle %= 1;
        this.currentOffset.x = angle;
        this.waveMeshRenderer.material.SetTextureOffset(mainTextName, this.currentOffset);
        // The bob swings verticalMovement above and below the starting position as phase goes from
        // 0 to 2π.
        this.myTransform.position = this.initialPos + Vector3.up * Mathf.Sin(phase) * this.verticalMovement;
    }

    void UpdateIOS(float relativeAngle, float phase)
    {
        float offset = relativeAngle * maxSpeed * Time.deltaTime * this.waveMeshWidth;
        this.waveMeshLocalPosition += Vector3.right * offset;
        if (this.waveMeshLocalPosition.x < -this.waveMeshWidth)
        {
            this.waveMeshLocalPosition.x += this.waveMeshWidth;
        }
        else if (this.waveMeshLocalPosition.x > this.waveMeshWidth)
        {
            this.waveMeshLocalPosition.x -= this.waveMeshWidth;
        }

        this.waveMeshRendererTransform.localPosition = this.waveMeshLocalPosition;
        this.waveMeshRendererLeftTransform.localPosition = this.waveMeshLocalPosition - Vector3.right * this.waveMeshWidth;
        this.waveMeshRendererRightTransform.localPosition = this.waveMeshLocalPosition + Vector3.right * this.waveMeshWidth;

        this.myTransform.position = this.initialPos + Vector3.up * Mathf.Sin(phase) * (this.verticalMovement);
    }

    public void _UpdateTransition(float relativeAngle, float phase)
    {
        if (Time.deltaTime == 0)
        {
            return;
        }

        // Ignores relativeAngle and scrolls at the fixed transitionSpeed; at −1 the offset grows
        // by one texture width per second.
        float angle = this.currentOffset.x - this.transitionSpeed * Time.deltaTime;
        angle %= 1;
        this.currentOffset.x = angle;
        this.waveMeshRenderer.material.SetTextureOffset(mainTextName, this.currentOffset);
        this.myTransform.position = this.initialPos + Vector3.up * Mathf.Sin(phase) * this.verticalMovement;
    }

    /// <summary>
    /// Has no effect unless shouldTint is set for this layer.
    /// </summary>
    public void ChangeColor(bool isTint, float duration)
    {
        if (!this.shouldTint)
        {
            return;
        }
        // Running tweens are killed first so the old fade cannot keep writing the colour while the
        // new one runs.
        if (this.currentTweener != null && !this.currentTweener.IsComplete())
        {
            this.currentTweener.Kill();
        }
        if (this.currentTweenerLeft != null && !this.currentTweenerLeft.IsComplete())
        {
            this.currentTweenerLeft.Kill();
        }
        if (this.currentTweenerRight != null && !this.currentTweenerRight.IsComplete())
        {
            this.currentTweenerRight.Kill();
        }
        Color color = isTint ? this.tintColor : this.baseColor;

        this.currentTweener = this.waveMeshRenderer.material.DOColor(color, duration);
        // The side renderers are only tweened when they are set.
        if (this.waveMeshRendererLeft != null)
        {
            this.currentTweenerLeft = this.waveMeshRendererLeft.material.DOColor(color, duration);
        }
        if (this.waveMeshRendererRight != null)
        {
            this.currentTweenerRight = this.waveMeshRendererRight.material.DOColor(color, duration);
        }
    }
}
