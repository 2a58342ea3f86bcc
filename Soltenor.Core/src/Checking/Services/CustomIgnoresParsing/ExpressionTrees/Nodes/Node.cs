/*
 * Base of the boolean expression tree nodes: each evaluates to a bool and keeps a settable parent
 * link that ExpressionTree rewires when it restructures.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.ExpressionTrees.Nodes
{
    internal abstract class Node
    {
        #region Properties

        public Node ParentNode { get; set; }

        #endregion

        #region Ctor

        protected Node(Node parentNode)
        {
            ParentNode = parentNode;
        }

        #endregion

        #region Methods

        public abstract bool GetValue();

        #endregion
    }
}
