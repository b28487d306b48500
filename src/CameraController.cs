/*
 * Moves the camera between fixed menu anchors and a player-following view, and adds zoom and a
 * short shake while following. StartPan picks a target; Update then either tracks the player each
 * frame or eases toward a fixed point through MoveTowardsTarget until it arrives. Both paths share
 * one SmoothDamp velocity, so speed left over from one carries into the other. _zoomLevel runs
 * from 0, fully zoomed in, to 1, fully zoomed out. It feeds both the camera depth from GetIdealZ
 * and the clamp margins in ClampCameraTargetPos.
 */
using UnityEngine;

public class CameraController : MonoBehaviour 
{
	const float _zoomSpeed = 1.0f;
	const float _minZ = 3.5f;

	GameObject player;
	float idealZ;
	Vector3 NextCamPos;

	public float camSmoothTime = 0.2f;
	public float camSmoothTimeSplash = 0.6f;
	public float viewsizeY = 5f;
	public Vector2 mapMin = new Vector2(10, 7);
	public Vector2 mapMax = new Vector2(25, 18);
	public PanTarget CurrentTarget;

	bool IsMoving;
	Vector3 velocity = Vector3.zero;
	bool _zoomIn;

	float _zoomLevel = 1.0f;

	Vector3 PreShakePosition;
	Quaternion PreShakeRotation;
	float ShakeDecay;
	float ShakeIntensity;

	Vector3 TitlePosition;
	Vector3 WorldSelectPosition;
	Vector3 LevelSelectPosition;

	GameObject DarkenedCorners;

	public bool ZoomIn{
		get{ return _zoomIn;}
		set{_zoomIn = value;}
	}

	/// <summary>
	/// Level 0 means fully zoomed in, which is the closest depth and the smallest clamp margin.
	/// </summary>
	public void ZoomInInstant()
	{
		ZoomIn = true;
		_zoomLevel = 0;
	}

	public void ZoomOutInstant()
	{
		ZoomIn = false;
		_zoomLevel = 1;
	}

	/// <summary>
	/// The three pan anchors and DarkenedCorners are found by name, so each must exist in the
	/// scene; a missing one makes Find return null and the .transform or .renderer access throws.
	/// </summary>
	void Start () 
	{
        CurrentTarget = PanTarget.TitleScreen;
        IsMoving = false;

        ZoomOutInstant();

        idealZ = GetIdealZ();

	    TitlePosition = GameObject.Find("CameraPanTarget_Title").transform.position;
	    WorldSelectPosition = GameObject.Find("CameraPanTarget_WorldSelect").transform.position;
	    LevelSelectPosition = GameObject.Find("CameraPanTarget_LevelSelect").transform.position;

		DarkenedCorners = GameObject.Find("DarkenedCorners");

		// sharedMaterial is the material asset itself, so these values reach every renderer that
		// uses it, not only this object.
		DarkenedCorners.renderer.sharedMaterial.SetFloat("_Fade", 0);
		DarkenedCorners.renderer.sharedMaterial.SetFloat("_Density", 1);
		
		SetDarkenedCornersColor(Color.black);
	}

	public virtual void SetPlayer(GameObject playerObj){
		player = playerObj;
	}


	/// <summary>
	/// Distance at which a vertical span of viewsizeY just fills the field of view. With a
	/// 60-degree FOV and viewsizeY 5: 2.5 / tan(30°) ≈ 4.33, minus 0.5 gives 3.83. At zoom 1 that
	/// stays 3.83; at zoom 0 it becomes _minZ, 3.5. The result is negated to -3.83 because the
	/// camera sits on the negative Z side.
	/// </summary>
	float GetIdealZ()
	{
		float Hwindow = camera.fieldOfView * Mathf.PI / 180.0f * 0.5f;
		float yLen = viewsizeY * 0.5f;
		float z = yLen / Mathf.Tan(Hwindow);

		z -= 0.5f;

		//lerp between min and max Z;
		z = _minZ + (z - _minZ) * _zoomLevel;
		return z * -1.0f;
	}

	/// <summary>
	/// With animate false the camera jumps at once and IsMoving stays as it was. The vignette is
	/// shown only for the two gameplay targets.
	/// </summary>
	public void StartPan(PanTarget target, bool animate)
	{ 
		CurrentTarget = target;
		NextCamPos = GetPanTargetPos(CurrentTarget);

		if(animate)
		{
	        IsMoving = true;
		}
		else
		{
			transform.position = NextCamPos;	
		}

		if (target == PanTarget.Player || target == PanTarget.FreeFloat)
		{
			DarkenedCorners.SetActive(true);
		}
		else
		{
			DarkenedCorners.SetActive(false);
		}
	}


	/// <summary>
	/// The max corner is pulled in by half a unit on each axis, so (25, 18) is stored as (24.5,
	/// 17.5).
	/// </summary>
	public void SetLevelBounds(Vector2 mapMinIn, Vector2 mapMaxIn){
		mapMin = mapMinIn;
		mapMax = new Vector2(mapMaxIn.x - 0.5f, mapMaxIn.y - 0.5f);
	}
	
	public Vector3 GetPanTargetPos(PanTarget target)
	{
		switch(target)
		{
		case PanTarget.TitleScreen:
			return TitlePosition;
	    	
		case PanTarget.WorldSelect:
	    	return WorldSelectPosition;
	    	
		case PanTarget.LevelSelect:
			return LevelSelectPosition;
	    	
		case PanTarget.Player:
	    	return GetGameCameraTargetPos(player);
	    	
		case PanTarget.FreeFloat:
	    	return GetGameCameraTargetPos(player);
	    	
		default:
	    	return Vector3.zero;
		}
	}

	public Vector3 GetGameCameraTargetPos(GameObject target){
		Vector3 position = target.transform.position;

		return ClampCameraTargetPos(position);
	}

	/// <summary>
	/// Keeps the visible rectangle inside the map bounds. Half the view width and height shrink
	/// with _zoomLevel, so a zoomed-in camera can get closer to the edges. If the map is smaller
	/// than the view, max is held at min, so the min is returned.
	/// </summary>
	public Vector3 ClampCameraTargetPos(Vector3 position){

		float Wwindow = viewsizeY * camera.aspect;
		float xLen = Wwindow * 0.5f * _zoomLevel;
		float yLen = viewsizeY * 0.5f * _zoomLevel;

		float minX = mapMin.x + xLen;
		float minY = mapMin.y + yLen;
		
		float maxX = Mathf.Max(minX, mapMax.x - xLen);
		float maxY = Mathf.Max(minY, mapMax.y - yLen);

		position.x = Mathf.Clamp(position.x, minX, maxX);
		position.y = Mathf.Clamp(position.y, minY, maxY);
		
		idealZ = GetIdealZ();

		return new Vector3(position.x, position.y, idealZ);
	}
	
	/// <summary>
	/// Only the Player target follows every frame. All other targets move only while an animated
	/// pan is under way.
	/// </summary>
	void Update () 
	{
		if(CurrentTarget == PanTarget.Player)
		{
			if(player == null)
			{
				return;
			}	

			// At _zoomSpeed 1 per second, a full change between 0 and 1 takes one second. The Max
			// and Min calls keep the level inside [0, 1].
			if(ZoomIn)
			{
				_zoomLevel = Mathf.Max(0, _zoomLevel - (_zoomSpeed * Time.deltaTime));
			}
			else
			{
				_zoomLevel = Mathf.Min(1, _zoomLevel + (_zoomSpeed * Time.deltaTime));
			}

			Vector3 camTarget = GetGameCameraTargetPos(player);
			
			// The smoothing time scales with zoom, so the camera follows more tightly as it zooms
			// in.
			transform.position = Vector3.SmoothDamp( transform.position, camTarget, ref velocity, camSmoothTime * _zoomLevel);
			
			// The shake starts at 0.0088 and loses 0.002 each frame. That gives four offset frames
			// (0.0088, 0.0068, 0.0048, 0.0028); at 0.0008 the else branch puts back the saved
			// pose. While shaking, each frame's position is built from PreShakePosition, which
			// replaces that frame's follow result.
			if (ShakeIntensity > 0)
			{
				if (ShakeIntensity > ShakeDecay)
				{
					transform.position = PreShakePosition + Random.insideUnitSphere * ShakeIntensity;
					transform.rotation = new Quaternion(PreShakeRotation.x + Random.Range(-ShakeIntensity,ShakeIntensity), PreShakeRotation.y + Random.Range(-ShakeIntensity,ShakeIntensity), PreShakeRotation.z + Random.Range(-ShakeIntensity,ShakeIntensity), PreShakeRotation.w + Random.Range(-ShakeIntensity,ShakeIntensity));
					ShakeIntensity -= ShakeDecay;
				}
				else
				{
					ShakeIntensity = 0;
					transform.position = PreShakePosition;
					transform.rotation = PreShakeRotation;
				}
			}
		}
		else if(IsMoving)
		{
			MoveTowardsTarget();
		}		
	}

	void MoveTowardsTarget()
	{
		transform.position = Vector3.SmoothDamp( transform.position, NextCamPos, ref velocity, camSmoothTimeSplash);
		
		// Snaps and stops once the squared distance is at most 0.001, which is about 0.03 units.
		if ((NextCamPos - transform.position).sqrMagnitude <= .001f)
        {
			transform.position = NextCamPos;
			IsMoving = false;
		}
	}

	public void StartEditorCamera(){
		camera.enabled = false;
		DarkenedCorners.SetActive(false);
	}

	public void StopEditorCamera(){
		camera.enabled = true;
		DarkenedCorners.SetActive(true);
	}

	/// <summary>
	/// A call made while a shake is still running is ignored, so the saved pose is never taken from
	/// an already offset camera.
	/// </summary>
	public void ExecuteCameraShake()
	{
		if (ShakeIntensity > 0)
        { 
			return;
		}
		PreShakePosition = transform.position;
		PreShakeRotation = transform.rotation;

		ShakeIntensity = 0.0088f;
		ShakeDecay = 0.002f;
	}

	public void SetDarkenedCornersColor(Color color){
		DarkenedCorners.renderer.sharedMaterial.SetColor("_Color", color);
	}

}
