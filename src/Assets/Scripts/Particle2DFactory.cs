/*
 * Emits a burst of 48 pooled particles from Origin. Start builds the pool and preloads it. Play
 * activates the object and runs a coroutine that rents two particles per frame with random offset,
 * size, direction, speed and life. Clear deactivates the object and returns every particle still
 * out. Instance refers to the last factory to run Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class Particle2DFactory : MonoBehaviour {

    private static readonly int ParticleCount = 48;

    public static Particle2DFactory Instance { get; private set; }

    public Vector3 Origin { get; set; }

    [SerializeField]
    private Particle2D particlePrefab;

    #region GameObject Pooling
    private int currentParticleCount;

    private Particle2DObjectPool particle2DObjectPool;
    #endregion

    private List<Particle2D> particleList = new List<Particle2D>();
       
    private void Awake() {
        Instance = this;
    }

    private void Start() {
        particle2DObjectPool = new Particle2DObjectPool(particlePrefab, transform);
        // Preloads one instance per frame until 48 exist; the Subscribe call is what starts it.
        particle2DObjectPool.PreloadAsync(ParticleCount, 1)
                  .Subscribe();
    }

    /// <summary>
    /// パーティクル発生を開始
    /// </summary>
    public void Play() {
        // Coroutines cannot start on an inactive object, so the object is activated first.
        gameObject.SetActive(true);
        currentParticleCount = ParticleCount;
        this.StartCoroutine(this.CreateParticle());
    }
    
    /// <summary>
    /// パーティクル発生を停止
    /// </summary>
    public void Clear() {
        gameObject.SetActive(false);
        particle2DObjectPool.ReturnAll();
    }    
        
    public IEnumerator CreateParticle() {
        // Two particles are made per pass, so all 48 are out after 24 frames.
        while (0 < this.currentParticleCount) {
            this.Create (this.Origin.x, this.Origin.y, 0.2f, 0.2f);
            this.currentParticleCount--;
            this.Create (this.Origin.x, this.Origin.y, 0.2f, 0.2f);
            this.currentParticleCount--;

            yield return null;
        }
    }

    /// <summary>
    /// パーティクル１個を生成
    /// </summary>
    public Particle2D Create(float x = 0f, float y = 0f, float xnoise = 0.2f, float ynoise = 0.2f) {
        var particle = particle2DObjectPool.Rent();
        particle.Alpha = 1;

        particle.transform.SetParent(transform, false);
        particle.Position(x + Random.Range(-xnoise, xnoise), y + Random.Range(-ynoise, ynoise));
        particle.Scale = Random.Range(1f, 1.2f);
        // The integer overloads exclude the maximum, so the angle is 0 to 358 degrees and the life
        // is 50 to 79 frames.
        particle.Velocity(Random.Range(0, 359), Random.Range(3f, 6f));
        particle.LifeTimeFrame = Random.Range(50, 80);        
        return particle;
    }
}
