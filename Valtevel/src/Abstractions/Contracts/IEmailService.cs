/*
 * Declares an email send with a subject and an optional body that defaults to empty, returning a
 * bool.
 */
namespace Valtevel.Abstractions.Contracts
{
    public interface IEmailService
    {
        bool SendEmail(string emailTo, string emailSubject, string emailText = "");
    }
}
