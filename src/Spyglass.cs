/*
 * A power-up that combines a fisheye pulse with a camera zoom-out. On start it turns the fisheye
 * on at zero strength and sets the camera view size to 9. Each update moves a three-stage state:
 * strength rises past 0.4, falls back to about 0.25, then holds. Meanwhile the view size grows at
 * 3 units per second up to 12. On end the fisheye is turned off and the view size goes back to 9.
 * All timing uses RealTime.deltaTime.
 */
using UnityEngine;

public class Spyglass : PowerupDef {

    private const float _fisheyePower = 0.25f;
    private const float _fisheyeTransitionSpeed = 1.0f;
    private const float _fisheyeMaxPower = 0.4f;

    private const float _minViewsizeY = 9.0f;
    private const float _maxViewsizeY = 12.0f;

    /// <summary>
    /// 0 means rising, 1 means falling and 2 means holding. It is reset in OnPowerUpStart so each
    /// activation pulses again.
    /// </summary>
    private int _fisheyeStage = 0;

	public Spyglass() {
		_duration = 0.1f;
		PowerUpType = TileId.FreeFloat;
	}

    protected override void OnPowerUpStart()
    {
        UIController.GetInstance().MoveForward("freefloat");

        Fisheye fisheye = UIController.GetInstance().GetFisheye();
        CameraController camera = UIController.GetInstance().GetCameraController();

        if (fisheye != null)
        {
            fisheye.enabled = true;
            fisheye.strengthX = 0;
            fisheye.strengthY = 0;

            _fisheyeStage = 0;

            // The camera is set only when a fisheye exists, and the camera itself is not
            // null-checked.
            camera.viewsizeY = _minViewsizeY;
        }
    }

    protected override void OnPowerUpUpdate()
    {
        // With no main camera, the whole frame's fisheye and zoom update is skipped.
        if (Camera.main != null)
        {
            Fisheye fisheye = UIController.GetInstance().GetFisheye();
            CameraController camera = UIController.GetInstance().GetCameraController();

            if (fisheye != null)
            {
                if (_fisheyeStage == 0)
                {
                    // Only strengthX is tested. Both axes start at 0 and change by the same
                    // amounts, so they stay equal. At 1 unit per second, the rise takes about 0.4
                    // seconds and may overshoot by one frame's delta.
                    if (fisheye.strengthX < _fisheyeMaxPower)
                    {
                        float deltaTransitionAmount = _fisheyeTransitionSpeed * RealTime.deltaTime;
                        fisheye.strengthX += deltaTransitionAmount;
                        fisheye.strengthY += deltaTransitionAmount;
                    }
                    else
                    {
                        _fisheyeStage = 1;
                    }
                }
                else if (_fisheyeStage == 1)
                {
                    // The fall from about 0.4 to 0.25 takes about 0.15 seconds. Stage 2 then
                    // leaves strength at whatever value is at or just below 0.25.
                    if (fisheye.strengthX > _fisheyePower)
                    {
                        float transitionAmount = _fisheyeTransitionSpeed * RealTime.deltaTime;
                        fisheye.strengthX -= transitionAmount;
                        fisheye.strengthY -= transitionAmount;
                    }
                    else
                    {
                        _fisheyeStage = 2;
                    }
                }

                // Zoom out the camera
                camera.viewsizeY += 3.0f * (_fisheyeTransitionSpeed * RealTime.deltaTime);
                // 3 × 1 × deltaTime gives 3 units per second, so the view size goes from 9 to the
                // cap of 12 in about one second, separate from the fisheye stages.
                if (camera.viewsizeY > _maxViewsizeY)
                {
                    camera.viewsizeY = _maxViewsizeY;
                }
            }
        }
    }

    protected override void OnPowerUpEnd()
    {
        if (Camera.main != null)
        {
            Fisheye fisheye = UIController.GetInstance().GetFisheye();
            CameraController camera = UIController.GetInstance().GetCameraController();

            if (fisheye != null)
            {
                fisheye.enabled = false;
                // The view size is reset to 9 whether or not the zoom reached its cap. This
                // happens only when a fisheye is present.
                camera.viewsizeY = _minViewsizeY;  // Restore camera zoom
            }
        }
    }
}
