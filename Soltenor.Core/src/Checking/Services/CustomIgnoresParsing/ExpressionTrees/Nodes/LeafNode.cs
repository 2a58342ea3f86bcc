/*
 * Leaf of the boolean expression tree; it holds a variable's bool value taken while the tree is
 * built and returns that stored value when evaluated.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.ExpressionTrees.Nodes
{
    internal class LeafNode : Node
    {
        #region Properties

        public bool Value { get; private set; }

        #endregion

        #region Ctor

        public LeafNode(bool value, Node parentNode) : base(parentNode)
        {
            Value = value;
        }

        #endregion

        #region Methods

        public override bool GetValue()
        {
            return Value;
        }

        #endregion
    }
}
