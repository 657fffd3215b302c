/*
 * Declares the contract that turns parsed CSV content into evaluation results.
 */
namespace Itfdm
{
    public interface IEvaluator
    {

        EvaluationResults Eval(CSVContent csv);

    }
}
