// Stand-in for the Rentaza mailing-list registration plugin: RentazaEmailRegistration (prints the address it would register).
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class RentazaEmailRegistration
{
    private static RentazaEmailRegistration _instance;

    public static RentazaEmailRegistration instance
    {
        get
        {
            if (_instance == null)
                _instance = new RentazaEmailRegistration();
            return _instance;
        }
    }

    /// <summary>
    /// Registers the address with the mailing list (here: prints it) and answers through the
    /// callback: success for a well-formed address, failure with a message otherwise.
    /// </summary>
    public void RegisterEmail(string email, Action<bool, string> onComplete)
    {
        bool wellFormed = email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        if (wellFormed)
            EngineHost.Print("[email] register " + email);
        if (onComplete != null)
            onComplete(wellFormed, wellFormed ? "Registered " + email : "Invalid email address: " + email);
    }
}
