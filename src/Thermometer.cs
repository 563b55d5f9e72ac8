/*
 * Declares a DoctorInstrument subtype that adds no members, so it behaves exactly like its base.
 */
using UnityEngine;

public class Thermometer : DoctorInstrument
{
    
    
}
