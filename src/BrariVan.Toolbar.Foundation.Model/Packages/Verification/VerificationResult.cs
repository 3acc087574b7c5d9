/*
 * The outcome of a package verification: either the shared success instance or a failure with an
 * error type and an optional file path.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages.Verification
{
    public class VerificationResult
    {
        public static readonly VerificationResult Successfull = new VerificationResult();
        public static readonly VerificationResult Unattainable =
            Error(VarificationError.VerificationFailed);

        public bool Success { get; }

        public VarificationError? ErrorType { get; }

        public string ProblemFile { get; }

        /// <summary>
        /// Both constructors are private, so every failure has ErrorType set and Success false.
        /// </summary>
        private VerificationResult(VarificationError error, string problemFile)
        {
            ErrorType = error;
            ProblemFile = problemFile;
        }

        private VerificationResult()
        {
            Success = true;
        }

        public static VerificationResult Error(VarificationError error, string problemFile = null) =>
            new VerificationResult(error, problemFile);

        public override string ToString()
        {
            if(Success)
            {
                return "Success";
            }

            // A checksum mismatch on "a.dll" gives "Failed. CheckSumMismatch.BrokenFile: 'a.dll'".
            return $"Failed. {ErrorType}." + (ProblemFile == null ? "" : "BrokenFile: '" + ProblemFile + "'");
        }
    }
}
