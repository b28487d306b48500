/*
 * Keeps one shared instance that reuses a fixed ring of ten dirt-burst particle objects instead of
 * creating one per burst. Awake keeps the first instance and destroys any later duplicate's
 * object. Start clones DirtBurst into the ring, TriggerDirt activates the next slot in turn, and
 * Update hides slots whose particles have finished. DirtBurst must be assigned before Start, and
 * TriggerDirt works only after Start.
 */
using UnityEngine;

public class VFXPoolManager : MonoBehaviour
{
    private static VFXPoolManager _instance;

    public GameObject DirtBurst;

    private GameObject[] _dirtFX;
    private int       _dirtIndex;

    protected VFXPoolManager()
    {
    }

    /// <summary>
    /// Returns null until some instance has run Awake.
    /// </summary>
    public static VFXPoolManager GetInstance()
    {
        return _instance;
    }

    protected void Awake()
    {
        if (_instance != null && _instance != this)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }
        _instance = this;
    }

    void Start()
    {
        AllocateDirt(10);
    }

    void Update()
    {
        for (int iDirt = 0; iDirt < _dirtFX.Length; ++iDirt)
        {
            if (_dirtFX[iDirt].activeSelf && !_dirtFX[iDirt].GetComponent<ParticleSystem>().IsAlive(true))
            {
                _dirtFX[iDirt].SetActive(false);
            }
        }
    }

    private void AllocateDirt(int capacity)
    {
        _dirtFX = new GameObject[capacity];
        for (int iDirt = 0; iDirt < capacity; ++iDirt)
        {
            _dirtFX[iDirt] = GameObject.Instantiate(DirtBurst, Vector3.zero, Quaternion.identity) as GameObject;
            _dirtFX[iDirt].SetActive(false);
        }
        _dirtIndex = 0;
    }

    public void TriggerDirt(Vector3 position, Quaternion orientation)
    {
        GameObject currentDirt = _dirtFX[_dirtIndex];
        currentDirt.transform.localPosition = position;
        currentDirt.transform.localRotation = orientation;
        currentDirt.SetActive(true);
        currentDirt.particleSystem.Play();

        // With ten slots the index runs 0 to 9 and then wraps to 0, so the eleventh burst reuses
        // the first slot even if it is still playing.
        _dirtIndex++;
        if (_dirtIndex >= _dirtFX.Length)
        {
            _dirtIndex = 0;
        }
    }


    private void ReleaseDirt()
    {
    }
}
