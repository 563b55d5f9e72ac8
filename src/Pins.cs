/*
 * Declares the pins instrument, which adds nothing to what it inherits from DoctorInstrument.
 */
using UnityEngine;

public class Pins : DoctorInstrument {
}
