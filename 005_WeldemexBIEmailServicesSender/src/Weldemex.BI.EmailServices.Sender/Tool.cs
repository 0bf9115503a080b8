/*
 * Gathers helpers for the e-mail sender: address validation, console attachment, process-owner
 * lookup and SendGrid delivery. IsValidEmail first runs DomainMapper through Regex.Replace, and
 * that callback reports an unconvertible domain through the static aInvalidEmail flag.
 * SendMailAsync wraps the message body in the HTML template from AppPath/mail-template.
 * ExtractImages then rewrites each img src in that HTML to a cid: reference, and SendMailAsync
 * attaches the listed files inline from the same folder before the message goes to SendGrid.
 */
using Newtonsoft.Json;
using Weldemex.BI.Data;
using System;
using System.Globalization;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SendGrid;
using SendGrid.Helpers.Mail;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace Weldemex.BI.EmailServices
{
    public static class Tool
    {
        #region
        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int pid);
        #endregion

        /// <summary>
        /// Carries the result of the DomainMapper callback back to IsValidEmail, since a Regex
        /// evaluator can only return the replacement text.
        /// </summary>
        private static bool aInvalidEmail;

        /// <summary>
        /// Sprawdzenie czy dany adres email jest prawomówny
        /// https://code.msdn.microsoft.com/windowsdesktop/Validate-email-address-0a5acfb2#content
        /// http://stackoverflow.com/questions/201323/using-a-regular-expression-to-validate-an-email-address
        /// </summary>
        public static bool IsValidEmail(string pEmailAdress)
        {
            // The flag is static and would otherwise keep a failure from an earlier call.
            aInvalidEmail = false;

            if (String.IsNullOrEmpty(pEmailAdress))
                return false;

            // Use IdnMapping class to convert Unicode domain names.
            pEmailAdress = Regex.Replace(pEmailAdress, @"(@)(.+)$", DomainMapper);

            // DomainMapper ran during the Replace above, and an IDN conversion failure ends
            // validation here before the pattern check.
            if (aInvalidEmail)
                return false;

            // Return true if strIn is in valid e-mail format.
            return Regex.IsMatch(pEmailAdress,
                   @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                   @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
                   RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Writes only to the console with a "! " prefix, unlike Log.WriteLine, which also appends
        /// to the log file.
        /// </summary>
        public static void Ostrzezenie(string pTekst, string FullLogPath)
        {
            Console.WriteLine("! " + pTekst);
        }

        public static void Informacja(string pTekst, string FullLogPath)
        {
            Console.WriteLine(pTekst);
        }

        public static void UseConsole()
        {
            // „Zależy” jak został wywołany program. Może z wiersza poleceń i wtedy
            // W przeciwnym razie zostanie otwarta kolejna konsola, a użytkownik i tak nie dostrzeże,
            // że z innej strony niż przez Eventa też program działa.

            Log.WriteLine(@"Próbujemy podłączyć się do konsoli z której nas wywołano");
            // -1 asks Windows to attach to the parent process's console; a new console is
            // allocated only when that fails.
            if (!AttachConsole(-1)) // Gdy jest niemożliwe podłączenie się do konsoli (tzn. gdzieś komenda dodatkowa)
            {
                Log.WriteLine(@"... a jeśli się nie uda - sami tworzymy nową");

                AllocConsole();
            }
        }

        /// <summary>
        /// The name and extension of an inline image; for example, Name "logo" and Extension "png"
        /// give FullName "logo.png".
        /// </summary>
        struct FileDetails
        {
            public string Name;
            public string Extension;

            public string FullName => $"{Name}.{Extension}";
        }

        private static List<FileDetails> ExtractImages(ref string htmlMessage)
        {
            // The src value is taken between matching quotes, and the lookbehind skips a quote
            // escaped by a backslash.
            var imgRegex = new Regex("<img .*?src=(\"|')(?<src>.*?)(?<!\\\\)(\"|').*?>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Takes the last path segment and splits it at its final dot; "img/logo.min.png" gives
            // name "logo.min" and ext "png".
            var filenameRegex = new Regex("(?<name>[^\\/]*)\\.(?<ext>[^\\s\\/]*)$");
            var result = new List<FileDetails>();
            // Each search resumes after the text just inserted, so a src already rewritten to cid:
            // is not matched again.
            int index = 0;

            for (int tmp = 0; tmp < imgRegex.Matches(htmlMessage).Count; tmp++)
            {
                try
                {
                    Capture capture = imgRegex.Match(htmlMessage, index).Groups["src"];
                    
                    var fileMatch = filenameRegex.Match(capture.Value);
                    var name = fileMatch.Groups["name"];
                    var extension = fileMatch.Groups["ext"];

                    var file = new FileDetails()
                    {
                        Name = name.Value,
                        Extension = extension.Value
                    };

                    htmlMessage = htmlMessage.Remove(capture.Index, capture.Length);
                    // For example, src "img/logo.png" at index 10 becomes "cid:logo", and the next
                    // search starts at 18.
                    htmlMessage = htmlMessage.Insert(capture.Index, "cid:" + file.Name);

                    result.Add(file);

                    index = capture.Index + ("cid:" + file.Name).Length;
                }
                catch(Exception ex)
                {
                    // A failing image is logged and skipped, and the loop moves on to the next
                    // match.
                    Log.SaveToLog(ex.Message);
                }
            }

            return result;
        }

        public static async Task<HttpStatusCode> SendMailAsync(MailMessage mail)
        {
            return await SendMailAsync(mail, CancellationToken.None);
        }

        public static async Task<HttpStatusCode> SendMailAsync(MailMessage mail, CancellationToken cancellationToken)
        {
            // Kept because mail.Body is replaced by the template HTML, and GetSendGridMessage
            // still receives the plain body.
            string originalBody = mail.Body;

            // A token that is already cancelled returns BadRequest without sending or logging.
            if (cancellationToken.IsCancellationRequested)
                return HttpStatusCode.BadRequest;
            try
            {
                Log.WriteLine($"Sending email...");

                var files = new List<FileDetails>();
                var templatePath = Path.Combine(EmailServicesConfig.AppPath, "mail-template/emailTemplate.html");

                // A missing template throws; the catch below logs the error and rethrows it.
                if (File.Exists(templatePath))
                {
                    // Every @MessageBody placeholder receives the body, with each newline doubled
                    // into breaks: "a\nb" becomes "a<br/><br/>b".
                    var htmlMessage = File.ReadAllText(templatePath).Replace(@"@MessageBody", originalBody.Replace("\n", "<br/><br/>"));
                    files = ExtractImages(ref htmlMessage);

                    mail.IsBodyHtml = true;
                    mail.Body = htmlMessage;
                }
                else throw new Exception($@"Brak szablonu wiadomości w określonej lokalizacji: {Path.GetFullPath("mail-template/emailTemplate.html")}");

                var client = new SendGridClient(EmailServicesConfig.ApiKey, EmailServicesConfig.SendGridHost);
                var message = mail.GetSendGridMessage(originalBody);
                var imagesFolder = Path.Combine(EmailServicesConfig.AppPath, "mail-template");

                foreach(var file in files)
                {
                    // A referenced image that is missing from mail-template makes ReadAllBytes
                    // throw, which aborts the send.
                    byte[] bytes = File.ReadAllBytes(Path.Combine(imagesFolder, file.FullName));
                    // The content id is the file Name, which matches the "cid:Name" reference in
                    // the HTML, and the MIME type comes from the extension, such as image/png.
                    message.AddAttachment(file.FullName,
                        Convert.ToBase64String(bytes),
                        $"image/{file.Extension}",
                        "inline",
                        file.Name);
                }

                var response = await client.SendEmailAsync(message, cancellationToken);

                Log.WriteLine($"Send email http response code: {(int)response.StatusCode}  {response.StatusCode}");

                // The response body is logged only when the status is not 202, but the status code
                // is returned in every case for the caller to judge.
                if (response.StatusCode != HttpStatusCode.Accepted)
                    Log.WriteLine($"Send email http response body:\n{response.Body.ReadAsStringAsync().Result}");

                return response.StatusCode;
            }
            catch (Exception err)
            {
                // Inner exceptions of an aggregate are logged one by one before the outer
                // exception is logged.
                if (err is AggregateException ae)
                {
                    foreach(var ex in ae.Flatten().InnerExceptions)
                    {
                        Log.WriteLine(ex);
                    }
                }
                Log.WriteLine(err);

                throw err;
            }
        }

        /// <summary>
        /// Group 1 is "@" and group 2 is the domain, which IdnMapping converts to its ASCII (xn--)
        /// form.
        /// </summary>
        private static string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                aInvalidEmail = true;
            }
            // On failure the domain is returned unchanged, but the flag already makes IsValidEmail
            // return false.
            return match.Groups[1].Value + domainName;
        }

        /// <summary>
        /// W jakim kontekście jest wywołana aplikacja
        /// </summary>
        public static string GetProcessDetails(bool onlyOwner = false)
        {
            string names = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            var id = System.Diagnostics.Process.GetCurrentProcess().Id;

            // The WMI query selects only the current process by its id.
            ManagementObjectSearcher wmiSearcher = new ManagementObjectSearcher("Select * From Win32_Process Where ProcessID = " + id.ToString());
            ManagementObjectCollection cmlsIndexInfo = wmiSearcher.Get();
            string owner = "NO_OWNER";

            foreach (ManagementObject ManagementObject in cmlsIndexInfo)
            {
                String[] argList = new String[] { String.Empty, String.Empty };
                if (Convert.ToInt32(ManagementObject.InvokeMethod("GetOwner", argList)) == 0)
                {
                    owner = argList[1] + "\\" + argList[0];
                    break;
                }
            }

            // "NO_OWNER" remains when no GetOwner call succeeds.
            if (onlyOwner)
                return owner;
            else
                return $"Process \"{names}\" with Id \"{id}\" has owner \"{owner}\".";
        }

    }
}
