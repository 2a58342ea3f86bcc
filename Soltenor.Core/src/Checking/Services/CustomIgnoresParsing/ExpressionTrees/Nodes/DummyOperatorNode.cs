/*
 * Placeholder root that ExpressionTree uses until the first operator token arrives; it holds the
 * first operand, and evaluating it throws.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.ExpressionTrees.Nodes
{
    internal class DummyOperatorNode : OperatorNode
    {
        #region Ctor

        public DummyOperatorNode() : base(Enums.OperatorType.And, null)
        {
        }

        #endregion

        #region Methods

        public override bool GetValue()
        {
            throw new System.Exception("There is no real operator in tree's root");
        }

        #endregion
    }
}
