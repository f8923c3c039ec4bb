/*
 * At Start, puts this object's particle renderer on orderFittedGo's Canvas sorting layer, one
 * order above the canvas, so the particles draw over it. Does nothing if either component is
 * absent.
 */
using UnityEngine;

public class FitParticleSortingOrder : MonoBehaviour {
    [SerializeField]
    private GameObject orderFittedGo;

    void Start() {
        UpdateParticleSortingOrder();
    }

    void UpdateParticleSortingOrder() {
        var Canvas = orderFittedGo.GetComponent<Canvas>();
        var ParticleSystem = GetComponent<ParticleSystem>();
        if (Canvas == null || ParticleSystem == null) return;

        ParticleSystem.GetComponent<Renderer>().sortingLayerName = Canvas.sortingLayerName;
        ParticleSystem.GetComponent<Renderer>().sortingOrder = Canvas.sortingOrder + 1;
    }

}
