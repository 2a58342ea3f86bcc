/*
 * Holds a quality score and its label; PerfectPass is the fixed result of score 1 and "Pass".
 */
namespace Soltenor.Presentation.TQA.Services
{
    public class TQAResult
    {
        public TQAResult(double tqa, string result)
        {
            TQA = tqa;
            Result = result;
        }

        public double TQA { get; private set; }
        public string Result { get; private set; }

        public static TQAResult PerfectPass = new TQAResult(1, "Pass");
    }
}
