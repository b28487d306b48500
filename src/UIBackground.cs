/*
 * Loads the world's background images onto four layers and keeps three of them drifting back and
 * forth. Start finds the layers by object name and puts each texture on its layer's shared
 * material. It records each drifting layer's start position as its centre and aims it right of
 * centre. Update eases layers 1 to 3 toward their targets and flips all targets once the front
 * layer settles. Layer 0 is textured but never moved.
 */
using UnityEngine;

public class UIBackground : MonoBehaviour
{
	/// <summary>
	/// Swing distances in x from each layer's centre, doubling from back to front.
	/// </summary>
	private const float overflow1 = 0.04f;

	private const float overflow2 = 0.08f;

	private const float overflow3 = 0.16f;

	/// <summary>
	/// SmoothDamp takes this as the rough time, in seconds, to reach a target.
	/// </summary>
	private const float smoothTime = 3f;

	public string WorldName;

	private GameObject Layer0;

	private GameObject Layer1;

	private GameObject Layer2;

	private GameObject Layer3;

	private Vector3 target1;

	private Vector3 target2;

	private Vector3 target3;

	private Vector3 center1;

	private Vector3 center2;

	private Vector3 center3;

	private Vector3 velocity1 = Vector3.zero;

	private Vector3 velocity2 = Vector3.zero;

	private Vector3 velocity3 = Vector3.zero;

	private bool moving1;

	private bool moving2;

	private bool moving3;

	private float direction = 1f;

	private void Start()
	{
		Layer0 = GameObject.Find("Layer 0 - Sky");
		Layer1 = GameObject.Find("Layer 1 - Back");
		Layer2 = GameObject.Find("Layer 2 - Middle");
		Layer3 = GameObject.Find("Layer 3 - Front");
		// For a world named W at resolution R, layer 0 loads from "W/Background/R/Layer0".
		string text = WorldName + "/Background/" + ResolutionSwitchController.GameResolution + "/";
		Texture2D value = Resources.Load<Texture2D>(text + "Layer0");
		// Setting the texture on the shared material changes every renderer that uses that
		// material.
		Layer0.renderer.sharedMaterial.SetTexture("_MainTex", value);
		value = Resources.Load<Texture2D>(text + "Layer1");
		Layer1.renderer.sharedMaterial.SetTexture("_MainTex", value);
		value = Resources.Load<Texture2D>(text + "Layer2");
		Layer2.renderer.sharedMaterial.SetTexture("_MainTex", value);
		value = Resources.Load<Texture2D>(text + "Layer3");
		Layer3.renderer.sharedMaterial.SetTexture("_MainTex", value);
		velocity1 = Vector3.zero;
		velocity2 = Vector3.zero;
		velocity3 = Vector3.zero;
		center1 = Layer1.transform.position;
		center2 = Layer2.transform.position;
		center3 = Layer3.transform.position;
		target1 = center1;
		target2 = center2;
		target3 = center3;
		direction = 1f;
		// The first swing goes right from the centre, for example layer 3 to centre + 0.16.
		target1.x += direction * overflow1;
		target2.x += direction * overflow2;
		target3.x += direction * overflow3;
		moving1 = true;
		moving2 = true;
		moving3 = true;
	}

	private void Update()
	{
		if (moving1)
		{
			Layer1.transform.position = Vector3.SmoothDamp(Layer1.transform.position, target1, ref velocity1, smoothTime);
		}
		if (moving2)
		{
			Layer2.transform.position = Vector3.SmoothDamp(Layer2.transform.position, target2, ref velocity2, smoothTime);
		}
		if (moving3)
		{
			Layer3.transform.position = Vector3.SmoothDamp(Layer3.transform.position, target3, ref velocity3, smoothTime);
		}
		// Settled once within 0.001 units (squared distance 0.000001), well inside the smallest
		// 0.04 swing.
		if ((target1 - Layer1.transform.position).sqrMagnitude <= 0.000001f)
		{
			moving1 = false;
		}
		if ((target2 - Layer2.transform.position).sqrMagnitude <= 0.000001f)
		{
			moving2 = false;
		}
		if ((target3 - Layer3.transform.position).sqrMagnitude <= 0.000001f)
		{
			moving3 = false;
		}
		// Only the front layer decides the flip; layers 1 and 2 are re-aimed even if they have not
		// yet settled.
		if (!moving3)
		{
			direction = 0f - direction;
			// Targets are rebuilt from the centres, so after the first swing layer 3 travels from
			// +0.16 to -0.16, a distance of 0.32.
			target1.x = center1.x + direction * overflow1;
			target2.x = center2.x + direction * overflow2;
			target3.x = center3.x + direction * overflow3;
			moving1 = true;
			moving2 = true;
			moving3 = true;
		}
	}
}
