/*
 * Empty component whose only effect is to require a TextMeshPro on its object.
 */
using UnityEngine;

[RequireComponent (typeof (TMPro.TextMeshPro))]
public class VacuumConsonants : MonoBehaviour 
{
}
