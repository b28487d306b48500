/*
 * Standalone button: it swaps between idle and press sprites while held, and on click it sends
 * FunctionName to the target object and plays its own AudioClip.
 */
using UnityEngine;

public class GenericButton : MonoBehaviour
{
    public UISprite Background;
    public GameObject Target;
    public string FunctionName;
    public AudioClip Sfx;
    public string SpriteName;
    public string SpriteNamePress;

    private void Start()
    {
        if (Target == null) {
            // Without a target, messages go to the parent, which must then exist.
            Target = gameObject.transform.parent.gameObject;
        }
        if (Background == null) {
            Background = GetComponent<UISprite>();
        }
    }

    private void OnPress(bool isPressed)
    {
        if (enabled == true) {
            if (isPressed) {
                Background.spriteName = SpriteNamePress;
            } else {
                Background.spriteName = SpriteName;
            }
        }
    }

    private void OnClick()
    {
        if (enabled == true) {
            TriggerAction();
        }
    }

    private void TriggerAction()
    {
        if (string.IsNullOrEmpty(FunctionName)) {
            return;
        }
        // SendMessage reaches only the target object, unlike ButtonBase, which also reaches its
        // ancestors.
        Target.SendMessage(FunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
        SoundManager.PlaySfx(Sfx);
    }
}
