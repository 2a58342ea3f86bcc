namespace Soltenor.Core.Messages.Licensing
{
    /// <summary>
    /// Сообщение об изменении лецензии
    /// </summary>
    public  class LicenseChangedMessage
    {  
    }
}
