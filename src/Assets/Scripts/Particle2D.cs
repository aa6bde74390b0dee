/*
 * One pooled 2D particle: the factory sets its position, scale, velocity and life, then each
 * physics step fades it until its frame count runs out, and it hands itself back to its pool.
 */
using UnityEngine;

/// <summary>
/// 2D パーティクル１個
/// </summary>
public class Particle2D : MonoBehaviour {

    public static readonly Vector3 NormalVector = new Vector3(1f, 1f, 1f);

    [SerializeField]
    private Sprite particle;

    public Particle2DObjectPool objectPool;

    private Rigidbody2D rigidbody;

    private SpriteRenderer renderer;

    public int LifeTimeFrame { get; set; }

    public Rigidbody2D Rigidbody2D {
        // Looked up once on first use and then cached.
        get { return rigidbody ?? (rigidbody = GetComponent<Rigidbody2D>()); }
    }

    public SpriteRenderer Renderer {
        get { return renderer ?? (renderer = GetComponent<SpriteRenderer>()); }
    }

    public void Position(float x, float y) {
        var position = transform.localPosition;
        position.x = x;
        position.y = y;
        transform.localPosition = position;
    }

    public float Alpha {
        get { return Renderer.color.a; }
        set {
            var color = Renderer.color;
            color.a = value;
            Renderer.color = color;
        }
    }

    public float Scale {
        set { transform.localScale = value * NormalVector; }
    }

    /// <summary>
    /// The angle is in degrees; for example, 90 and speed 4 give a velocity of about (0, 4).
    /// </summary>
    public void Velocity(float angleDegree, float speed) {
        var angle = Mathf.Deg2Rad * angleDegree;
        var x = speed * Mathf.Cos(angle);
        var y = speed * Mathf.Sin(angle);
        Rigidbody2D.velocity = new Vector2(x, y);
    }

    private void MultiScale(float value) {
        transform.localScale *= value;
    }

    private void MultiVelocity(float value) {
        rigidbody.velocity *= value;
    }

    private void FixedUpdate() {
        // The old value is compared before decrementing, so a LifeTimeFrame of 50 fades for 51
        // steps and returns on the 52nd, when alpha is about 0.98^51, roughly 0.36.
        if (LifeTimeFrame-- < 0) {
            LifeTimeFrame = 0;
            if (objectPool != null) {
                objectPool.Return(this);
            }
            return;
        }
        Alpha *= 0.98f;
    }
}
