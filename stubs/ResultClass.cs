// Replacement for the maker's library MelriNo (root): the outcome of an operation, success or an error message.
namespace MelriNo
{
    /// <summary>Outcome of an operation: success, or failure with a message.</summary>
    public class ResultClass
    {
        private readonly bool success;

        public ResultClass(string errorMessage)
        {
            this.ErrorMessage = errorMessage ?? "";
            this.success = false;
        }

        private ResultClass(bool success)
        {
            this.success = success;
            this.ErrorMessage = "";
        }

        /// <summary>"" on success; the reason on failure.</summary>
        public string ErrorMessage { get; set; }

        public static implicit operator ResultClass(bool success)
        {
            return new ResultClass(success);
        }

        public static implicit operator bool(ResultClass result)
        {
            return result != null && result.success && string.IsNullOrEmpty(result.ErrorMessage);
        }

        public override string ToString()
        {
            return this ? "OK" : this.ErrorMessage;
        }
    }
}
