/*
 * Inner node of the boolean expression tree that combines its left and right children with AND or
 * OR. Both children must be set before GetValue reaches them, and && and || skip the right child
 * when the left one already decides the result.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.ExpressionTrees.Nodes
{
    internal class OperatorNode : Node
    {
        #region Properties

        public Enums.OperatorType Type { get; private set; }

        public Node RightNode { get; set; }
        public Node LeftNode { get; set; }

        #endregion

        #region Ctor

        public OperatorNode(Enums.OperatorType type, Node parentNode) : base(parentNode)
        {
            Type = type;
        }

        #endregion

        #region Methods

        public override bool GetValue()
        {
            switch (Type)
            {
                case Enums.OperatorType.And:
                    return LeftNode.GetValue() && RightNode.GetValue();
                case Enums.OperatorType.Or:
                    return LeftNode.GetValue() || RightNode.GetValue();
                default:
                    throw new System.ArgumentException("Unknown operator", "OperatorType");
            }
        }

        #endregion
    }
}
