/*
 * Analytics action and label strings for starting and leaving a patient and for naming the patient
 * type.
 */
using UnityEngine;

public static class DoctorGAConstants  {
    
    public static readonly string ACT_START_PATIENT = "StartPatient";
    public static readonly string ACT_LEAVE_PATIENT = "LeavePatient";
    
    public static readonly string LABEL_TONGUE = "Tongue";
    public static readonly string LABEL_GIRL = "Girl";
    public static readonly string LABEL_BOY = "Boy";
}
