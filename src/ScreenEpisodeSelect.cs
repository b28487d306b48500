using UnityEngine;

public class ScreenEpisodeSelect : ScreenBase
{
    // Use this for initialization
    void Start ()
    {

    }

    void Update()
    {

	}
}
