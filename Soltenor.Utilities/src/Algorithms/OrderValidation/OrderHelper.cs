/*
 * Reports the indices of markers that break nesting in a list of start, end and self-pairing
 * views. Openers wait on a field stack until a matching closer pops them, and a second stack lets
 * a self-pairing view close the innermost open one with the same value.
 */
using System.Collections.Generic;

namespace Soltenor.Utilities.Algorithms.OrderValidation
{
  public class OrderHelper
  {
    private readonly Stack<OrderView> _stack = new Stack<OrderView>();

    public List<int> GetInvalidOrder(List<OrderView> views)
    {
      var excessIndexes = new List<int>();

      var rootStack = new Stack<string>();
      rootStack.Push(string.Empty);

      for (var i = 0; i < views.Count; )
      {
        if (views[i].IsStart && views[i].IsEnd && views[i].Value != rootStack.Peek())
        {
          rootStack.Push(views[i].Value);
          _stack.Push(views[i++]);
        }
        else if (views[i].IsStart && !views[i].IsEnd)
        {
          _stack.Push(views[i++]);
        }
        else if (views[i].IsEnd)
        {
          // On a mismatch the popped opener is reported and i stays put, so the same closer is
          // tried again against the next opener. A closer with nothing open is reported itself.
          // Example: A start, B start, A end reports index 1.
          var view = _stack.Count != 0 ? _stack.Pop() : null;
          if (views[i].IsStart && views[i].IsEnd && (view == null || view.Value == views[i].Value))
          {
            rootStack.Pop();
          }
          if (view == null || view.Value != views[i].Value)
          {
            excessIndexes.Add(view != null ? views.IndexOf(view) : i++);
          }
          else
          {
            i++;
          }
        }
        else
        {
          i++;
        }
      }

      // Openers that were never closed are excess; draining here leaves the stack empty for the
      // next call.
      while (_stack.Count > 0)
      {
        excessIndexes.Add(views.IndexOf(_stack.Pop()));
      }

      return excessIndexes;
    }
  }
}
