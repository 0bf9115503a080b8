/*
 * Result records success and error texts, and Result<T> adds a Value. Implicit conversions let a
 * method return a T, which becomes a success holding that value, or a bool, which sets only
 * Succeeded.
 */
namespace Weldemex.Dashboard.Models
{
    public class Result<T> : Result
    {
        public T Value { get; set; }
        public new static Result<T> Failed(params string[] errors) => new Result<T> { Succeeded = false, Errors = errors };
        public static implicit operator Result<T>(T value) => Result<T>.Success(value);
        public static implicit operator Result<T>(bool succeeded) => new Result<T> { Succeeded = succeeded };
        private static Result<T> Success(T value) => new Result<T> { Succeeded = true, Value = value };
    }

    public class Result
    {
        public bool Succeeded { get; protected set; }
        public IEnumerable<string> Errors { get; protected set; }
        /// <summary>
        /// Joins the errors with newlines, so Failed("a", "b") gives a, newline, b; the value is
        /// null when Errors was never set, as after a bool conversion.
        /// </summary>
        public string ErrorMessage => Errors == null ? null : string.Join("\n", Errors);
        public static implicit operator Result(bool value) => new Result { Succeeded = value };
        public static Result Failed(params string[] errors) => new Result { Succeeded = false, Errors = errors };
    }
}
