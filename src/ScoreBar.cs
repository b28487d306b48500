/*
 * Score progress bar with three star markers. Reset places the stars along the bar in proportion
 * to their thresholds and empties the bar. SetScore sets a target width relative to the third
 * threshold and lights each star once its threshold is reached. Update grows the visible bar
 * toward that target a little each frame.
 */
using UnityEngine;

public class ScoreBar : MonoBehaviour
{
    private const int _growSpeed = 2;

    public UISprite bar;
    public UISprite star1;
    public UISprite star2;
    public UISprite star3;

    private int _star1Threshold;
    private int _star2Threshold;
    private int _star3Threshold;

    private int _targetBarWidth;

    void Awake()
    {
        _star1Threshold = 0;
        _star2Threshold = 0;
        _star3Threshold = 0;
        _targetBarWidth = 0;
    }

    // Use this for initialization
    void Start()
    {

    }

    public void Reset(int star1Threshold, int star2Threshold, int star3Threshold)
    {
        _star1Threshold = star1Threshold;
        _star2Threshold = star2Threshold;
        _star3Threshold = star3Threshold;

        star1.spriteName = "hud_icn_star_empty";
        star2.spriteName = "hud_icn_star_empty";
        star3.spriteName = "hud_icn_star_empty";

        float totalWidth = GetComponent<UIWidget>().width;
        // Thresholds are used as fractions of the third one: with 100, 200 and 400 on a 300 wide
        // bar, the stars sit at 75, 150 and 300. A third threshold of zero or less leaves the
        // stars where they are.
        if (_star3Threshold > 0)
        {
            Vector3 tempPosition = star3.transform.localPosition;

            tempPosition.x = totalWidth;
            star3.transform.localPosition = tempPosition;

            tempPosition.x = star2Threshold / (float)star3Threshold * totalWidth;
            star2.transform.localPosition = tempPosition;

            tempPosition.x = star1Threshold / (float)star3Threshold * totalWidth;
            star1.transform.localPosition = tempPosition;
        }

        bar.GetComponent<UIWidget>().width = 0;
        _targetBarWidth = 0;
    }

    void Update()
    {
        if (bar.width < _targetBarWidth)
        {
            // Growth is 2 per frame and snaps at the end, so width 99 heading for target 100 lands
            // exactly on 100. The bar never shrinks here; only Reset sets it back to zero.
            if (_targetBarWidth - bar.width <= _growSpeed)
            {
                bar.width = _targetBarWidth;
            }
            else
            {
                bar.width += _growSpeed;
            }
        }
   }

    public void SetScore(int score)
    {
        float totalWidth = GetComponent<UIWidget>().width;
        // Make sure we have enough data
        if (_star3Threshold > 0)
        {
            // A score of 200 against a third threshold of 400 gives 0.5, so a 300 wide bar targets
            // 150; scores past the threshold are clamped to full width.
            float percentage = (float)score / _star3Threshold;
            // Clamp it for sake of safety
            percentage = Mathf.Clamp(percentage, 0, 1.0f);
            float newWidth = totalWidth * percentage;
            _targetBarWidth = (int)newWidth;
        }
        // The sprite check makes each star's scale tween play only the first time that star
        // lights.
        if (score >= _star1Threshold && star1.spriteName != "hud_icn_star")
        {
            star1.spriteName = "hud_icn_star";
            star1.GetComponent<TweenScale>().PlayForward();
        }
        if (score >= _star2Threshold && star2.spriteName != "hud_icn_star")
        {
            star2.spriteName = "hud_icn_star";
            star2.GetComponent<TweenScale>().PlayForward();
        }
        if (score >= _star3Threshold && star3.spriteName != "hud_icn_star")
        {
            star3.spriteName = "hud_icn_star";
            star3.GetComponent<TweenScale>().PlayForward();
        }
    }
}
