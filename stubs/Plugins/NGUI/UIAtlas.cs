// Stand-in for the NGUI plugin: UIAtlas, the sprite sheet a UISprite draws from (its sprites are art, not written here).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
