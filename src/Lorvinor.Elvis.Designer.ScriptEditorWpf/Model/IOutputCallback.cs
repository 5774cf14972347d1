namespace Lorvinor.Elvis.Designer.Model
{
    /// <summary>
    /// Receives the reports of an import; handed in by the caller of the library
    /// </summary>
    public interface IOutputCallback
    {
        void Report(OutputCategory category, OutputReportLevel level, object dataItem, int errorCode, string message, string source, int line, int column);
    }

    public enum OutputCategory
    {
        KnxProjectDataImport
    }

    public enum OutputReportLevel
    {
    }
}
