// Stand-in for the e-mail composer plugin: EmailComposer (prints the mail it would open).
using UnityEngine;

public class EmailComposer
{
    private static EmailComposer _instance;

    public static EmailComposer instance
    {
        get
        {
            if (_instance == null)
                _instance = new EmailComposer();
            return _instance;
        }
    }

    /// <summary>
    /// Opens the device's mail composer with the mail filled in; here the mail is printed, its line
    /// breaks written as \n.
    /// </summary>
    public void SendMail(string subject, string body, string recipients)
    {
        EngineHost.Print("[mail] compose to " + recipients + " subject \"" + subject + "\" body \""
            + (body ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"");
    }
}
