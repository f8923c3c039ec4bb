/*
 * Passes a mail update on to the HomeScreen in the scene, if there is one.
 */
using UnityEngine;
using SelbeRix.Mail;

public class MailDelegata : IMailDelegate {
    public void OnMailUpdated()
    {
        HomeScreen home = Object.FindObjectOfType<HomeScreen>();
        if(home)
        {
            home.OnMailUpdated();
        }
    }
}
