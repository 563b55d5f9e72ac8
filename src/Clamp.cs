/*
 * Declares a DoctorInstrument subclass with no members of its own.
 */
using UnityEngine;

public class Clamp : DoctorInstrument
{
}
