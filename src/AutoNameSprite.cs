/*
 * An edit-mode component that requires a SpriteRenderer and adds no behaviour of its own.
 */
using UnityEngine;using System.Collections;

[RequireComponent (typeof (SpriteRenderer))]
[ExecuteInEditMode]
public class AutoNameSprite : MonoBehaviour {
}
