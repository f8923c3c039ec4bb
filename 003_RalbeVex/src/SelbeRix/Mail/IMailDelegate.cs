namespace SelbeRix.Mail
{
    /// <summary>
    /// The app's side of the mail service: told when new mail has arrived.
    /// </summary>
    public interface IMailDelegate
    {
        void OnMailUpdated();
    }
}
