/*
 * Removes its GameObject once the required ParticleSystem, cached in Start, is no longer alive,
 * meaning it has stopped emitting and no particles remain. The check runs every frame.
 */
using UnityEngine;
    
[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemAutoDestroy : MonoBehaviour
{
    private ParticleSystem ps;

    public void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }
    public void Update()
    {
        if(ps)
        {
            if( !ps.IsAlive() )
            {
                Destroy(this.gameObject);
            }
        }
    }
}
