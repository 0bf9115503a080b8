/*
 * Supplies Polish texts for ASP.NET Core Identity validation and sign-in errors by overriding the
 * error methods of IdentityErrorDescriber. Each override builds a fresh IdentityError whose Code
 * is the method's own name via nameof, so code that branches on error codes is unaffected while
 * users read the translated Description. Methods that take a parameter insert it into the text
 * unchanged, so a null argument leaves an empty spot in the message.
 */
using Microsoft.AspNetCore.Identity;

namespace Weldemex.Dashboard.Identity
{
    /// <summary>
    /// Identity calls these methods in place of the base ones once this type is registered as its
    /// error describer, and each call returns a new object.
    /// </summary>
    public class SmIdentityErrorDescriber : IdentityErrorDescriber
    {
        public SmIdentityErrorDescriber() : base() { }

        /// <summary>
        /// Fallback description for errors that have no more specific method.
        /// </summary>
        public override IdentityError DefaultError() { return new IdentityError { Code = nameof(DefaultError), Description = $"Wystąpił błąd." }; }
        /// <summary>
        /// Reported when an update finds that the stored record changed after it was read, that is,
        /// an optimistic concurrency conflict.
        /// </summary>
        public override IdentityError ConcurrencyFailure() { return new IdentityError { Code = nameof(ConcurrencyFailure), Description = "Wystąpił błąd, obiekt został już zmodyfikowany." }; }
        public override IdentityError PasswordMismatch() { return new IdentityError { Code = nameof(PasswordMismatch), Description = "Hasła nie pasują do siebie." }; }
        public override IdentityError InvalidToken() { return new IdentityError { Code = nameof(InvalidToken), Description = "Nieprawidłowy token." }; }
        public override IdentityError LoginAlreadyAssociated() { return new IdentityError { Code = nameof(LoginAlreadyAssociated), Description = "Użytkownik o tej nazwie już istnieje." }; }
        /// <summary>
        /// The user name is quoted exactly as given, e.g. "a b" yields "Nazwa użytkownika 'a b'
        /// jest niepoprawna.".
        /// </summary>
        public override IdentityError InvalidUserName(string userName) { return new IdentityError { Code = nameof(InvalidUserName), Description = $"Nazwa użytkownika '{userName}' jest niepoprawna." }; }
        public override IdentityError InvalidEmail(string email) { return new IdentityError { Code = nameof(InvalidEmail), Description = $"Adres e-mail '{email}' jest nieprawidłowy." }; }
        public override IdentityError DuplicateUserName(string userName) { return new IdentityError { Code = nameof(DuplicateUserName), Description = $"Użytkownik '{userName}' już istnieje, wprowadź inną nazwę." }; }
        /// <summary>
        /// Besides rejecting the address, the text points the user to password recovery as a way
        /// back into the system.
        /// </summary>
        public override IdentityError DuplicateEmail(string email) { return new IdentityError { Code = nameof(DuplicateEmail), Description = $"Adres e-mail '{email}' jest już zarejestrowany. Możesz odzyskać hasło, aby ponownie wejść do systemu." }; }
        public override IdentityError InvalidRoleName(string role) { return new IdentityError { Code = nameof(InvalidRoleName), Description = $"Nazwa roli '{role}' jest nieprawidłowa." }; }
        public override IdentityError DuplicateRoleName(string role) { return new IdentityError { Code = nameof(DuplicateRoleName), Description = $"Nazwa roli '{role}' już istnieje." }; }
        public override IdentityError UserAlreadyHasPassword() { return new IdentityError { Code = nameof(UserAlreadyHasPassword), Description = "Użytkownik ma już hasło." }; }
        public override IdentityError UserLockoutNotEnabled() { return new IdentityError { Code = nameof(UserLockoutNotEnabled), Description = "Blokowanie nie jest włączone dla tego użytkownika." }; }
        public override IdentityError UserAlreadyInRole(string role) { return new IdentityError { Code = nameof(UserAlreadyInRole), Description = $"Użytkownik jest w roli '{role}'." }; }
        /// <summary>
        /// Unlike UserAlreadyInRole, this text inserts the role name without quotes.
        /// </summary>
        public override IdentityError UserNotInRole(string role) { return new IdentityError { Code = nameof(UserNotInRole), Description = $"Użytkownik nie jest w roli {role}." }; }
        /// <summary>
        /// The minimum length comes from the password options, e.g. with length 8 the text ends
        /// "przynajmniej z 8 znaków.".
        /// </summary>
        public override IdentityError PasswordTooShort(int length) { return new IdentityError { Code = nameof(PasswordTooShort), Description = $"Hasło musi składać się przynajmniej z {length} znaków." }; }
        /// <summary>
        /// This override and the next three each report one unmet character-class rule, so a
        /// password that breaks several rules yields several errors.
        /// </summary>
        public override IdentityError PasswordRequiresNonAlphanumeric() { return new IdentityError { Code = nameof(PasswordRequiresNonAlphanumeric), Description = "Hasło musi zawierać co najmniej jeden znak specjalny." }; }
        public override IdentityError PasswordRequiresDigit() { return new IdentityError { Code = nameof(PasswordRequiresDigit), Description = "Hasło musi zawierać co najmniej jedną cyfrę." }; }
        public override IdentityError PasswordRequiresLower() { return new IdentityError { Code = nameof(PasswordRequiresLower), Description = "Hasło musi zawierać co najmniej jedną małą literę." }; }
        public override IdentityError PasswordRequiresUpper() { return new IdentityError { Code = nameof(PasswordRequiresUpper), Description = "Hasło musi zawierać co najmniej jedną wielką literę." }; }
    }
}
