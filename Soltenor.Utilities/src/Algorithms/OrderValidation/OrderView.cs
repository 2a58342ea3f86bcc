/*
 * An order marker: a value with flags for opening, closing or both; a view with both flags pairs
 * with another view of the same value.
 */
namespace Soltenor.Utilities.Algorithms.OrderValidation
{
  public class OrderView
  {
    public string Value { get; private set; }
    public bool IsStart { get; private set; }
    public bool IsEnd { get; private set; }

    public OrderView(string value, bool isStart, bool isEnd)
    {
      Value = value;
      IsStart = isStart;
      IsEnd = isEnd;
    }
  }
}
