// Stand-in for the Welririx framework: the result of an operation.
namespace Welririx.Core
{
    public enum ResultSeverity
    {
        Success = 0,
        Information = 1,
        NoDataFound = 2,
        Warning = 3,
        Error = 4,
        Exception = 5
    }

    public class Result
    {
        private readonly long m_Code;
        private readonly ResultSeverity m_Severity;
        private readonly string m_Description;

        public Result(long code, ResultSeverity severity, string description)
        {
            m_Code = code;
            m_Severity = severity;
            m_Description = description ?? "";
        }

        public static Result Success
        {
            get { return new Result(0, ResultSeverity.Success, ""); }
        }

        public static Result NoDataFound
        {
            get { return new Result(0, ResultSeverity.NoDataFound, "No data found"); }
        }

        public static Result Failure(string description)
        {
            return new Result(1, ResultSeverity.Error, description);
        }

        public long Code { get { return m_Code; } }
        public ResultSeverity Severity { get { return m_Severity; } }
        public string Description { get { return m_Description; } }
        public bool IsSuccess { get { return m_Severity < ResultSeverity.Error; } }
        public bool HasFailed { get { return !IsSuccess; } }
        public bool IsNoDataFound { get { return m_Severity == ResultSeverity.NoDataFound; } }

        public static Result operator +(Result left, Result right)
        {
            if (left == null) return right;
            if (right == null) return left;
            return right.m_Severity > left.m_Severity ? right : left;
        }

        public override string ToString()
        {
            return m_Severity + (m_Code != 0 ? " " + m_Code : "") + ": " + m_Description;
        }
    }
}
