/*
 * Asset holding three button sprites, for the normal, pointer-enter and clicked states, each
 * exposed read-only over a serialized private field.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ButtonSpriteChangeData", menuName = "ScriptableObject/UI/ButtonSpriteChangeData")]
public class ButtonSpriteChangeData : ScriptableObject
{
    public Sprite Normal => normal;
    public Sprite PointerEnter => pointerEnter;
    public Sprite Clicked => clicked;

    [SerializeField] private Sprite normal;
    [SerializeField] private Sprite pointerEnter;
    [SerializeField] private Sprite clicked;
}
