/*
 * Subclasses the UniRx object pool for particles and records every instance it creates, so
 * ReturnAll can hand back the active ones, which are those still rented.
 */
using System;
using UnityEngine;
using UniRx.Toolkit;
using System.Collections.Generic;

public class Particle2DObjectPool : ObjectPool<Particle2D> {
    private readonly Particle2D prefab;
    private readonly Transform parent;

    private List<Particle2D> particleList = new List<Particle2D>();

    public Particle2DObjectPool(Particle2D prefab, Transform parent) {
        this.prefab = prefab;
        this.parent = parent;
    }

    protected override Particle2D CreateInstance() {
        var particle = UnityEngine.Object.Instantiate(prefab);
        particleList.Add(particle);
        // The back reference lets a particle return itself once its life ends.
        particle.objectPool = this;
        particle.transform.SetParent(parent);
        return particle;
    }

    public void ReturnAll() {
        particleList.FindAll(particle => particle.gameObject.activeSelf).ForEach(base.Return);
    }
}
