/*
 * Builds a binary tree of AND/OR operators and true/false leaves from a token list, then evaluates
 * it; BooleanExpressionParser creates one per expression and calls CalculateValue. Tokens are read
 * left to right, and each operand goes into the first empty slot, left then right, of the current
 * operator node. A dummy root holds the first operand until an operator appears, AND binds tighter
 * than OR, and a bracketed group is built as a separate tree and attached as one operand. Variable
 * values are looked up while building, so the tree holds plain bools.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.ExpressionTrees
{
    internal class ExpressionTree
    {
        #region Properties

        public Nodes.OperatorNode RootNode { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// A higher number binds more loosely, so AND binds tighter than OR; an operator type
        /// missing from this map throws KeyNotFoundException in AddOperator.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Enums.OperatorType, int> _operatorPriorities = new System.Collections.Generic.Dictionary<Enums.OperatorType, int>
        {
             { Enums.OperatorType.And, 0 },
             { Enums.OperatorType.Or, 1 }
        };

        #endregion

        #region Ctor

        /// <summary>
        /// The tree is fully built in the constructor, starting from a dummy root.
        /// </summary>
        public ExpressionTree(Tokens.ExpressionToken expression, System.Collections.Generic.Dictionary<string, bool> variables)
        {
            RootNode = new Nodes.DummyOperatorNode();
            InitializeTree(expression, variables);
        }

        #endregion

        #region Methods

        /// <summary>
        /// A root that is still the dummy means no operator was seen: the dummy's operands are
        /// moved under a real AND, with missing sides filled by true. So "A" evaluates as A AND
        /// true, which is A, and an empty expression evaluates to true.
        /// </summary>
        public bool CalculateValue()
        {
            if (!(RootNode is Nodes.DummyOperatorNode))
            {
                return RootNode.GetValue();
            }

            var rootNode = new Nodes.OperatorNode(Enums.OperatorType.And, null);
            rootNode.RightNode = RootNode.RightNode ?? new Nodes.LeafNode(true, rootNode);
            rootNode.LeftNode = RootNode.LeftNode ?? new Nodes.LeafNode(true, rootNode);
            // Replacing the root means a second call goes straight to the normal evaluation.
            RootNode = rootNode;

            return RootNode.GetValue();
        }

        /// <summary>
        /// currentNode is the operator node whose slots receive the next operands; an operator
        /// token moves it and a value or group leaves it in place.
        /// </summary>
        private void InitializeTree(Tokens.ExpressionToken expression, System.Collections.Generic.Dictionary<string, bool> variables)
        {
            var currentNode = RootNode;

            foreach (var token in expression.Tokens)
            {
                switch (token.TokenType)
                {
                    case Enums.TokenType.Value:
                        currentNode = AddVariable(currentNode, token as Tokens.ValueToken, variables);
                        break;
                    case Enums.TokenType.Operator:
                        currentNode = AddOperator(currentNode, token as Tokens.OperatorToken);
                        break;
                    case Enums.TokenType.Expression:
                        currentNode = AddExpression(currentNode, token as Tokens.ExpressionToken, variables);
                        break;
                    default:
                        throw new System.ArgumentException("Unknown token type", "token.TokenType");
                }
            }
        }

        /// <summary>
        /// A name absent from the dictionary leaves variableValue false, so an unknown variable
        /// counts as false.
        /// </summary>
        private static Nodes.OperatorNode AddVariable(Nodes.OperatorNode currentNode, Tokens.ValueToken valueToken, System.Collections.Generic.Dictionary<string, bool> variables)
        {
            bool variableValue;
            variables.TryGetValue(valueToken.VariableName, out variableValue);

            var variableNode = new Nodes.LeafNode(variableValue, currentNode);
            if (currentNode.LeftNode == null)
            {
                currentNode.LeftNode = variableNode;
            }
            else
            {
                currentNode.RightNode = variableNode;
            }

            return currentNode;
        }

        private Nodes.OperatorNode AddOperator(Nodes.OperatorNode currentNode, Tokens.OperatorToken operatorToken)
        {
            var newNode = new Nodes.OperatorNode(operatorToken.Type, null);

            // The first operator of this tree takes over the dummy's operands and becomes the real
            // root.
            if (currentNode.GetType() == typeof(Nodes.DummyOperatorNode))
            {
                newNode.RightNode = currentNode.RightNode;
                newNode.LeftNode = currentNode.LeftNode;
                RootNode = newNode;
                return newNode;
            }

            var newTypePriority = _operatorPriorities[newNode.Type];
            var currentTypePriority = _operatorPriorities[currentNode.Type];

            // A looser operator (OR after AND) takes the whole subtree built so far, up to the
            // first ancestor that binds as loosely, as its left child: "A AND B OR C" becomes
            // OR(AND(A,B), null), and C then fills the right slot.
            if (newTypePriority > currentTypePriority)
            {
                // With only AND and OR mapped, every ancestor passes this test, so the climb
                // reaches the top of the tree.
                while (currentNode.ParentNode is Nodes.OperatorNode parent && _operatorPriorities[parent.Type] <= newTypePriority)
                {
                    currentNode = parent;
                }

                newNode.LeftNode = currentNode;
                newNode.ParentNode = currentNode.ParentNode;
                if (currentNode.ParentNode is Nodes.OperatorNode oldParent)
                {
                    oldParent.RightNode = newNode;
                }
                currentNode.ParentNode = newNode;

                if (RootNode == currentNode)
                {
                    RootNode = newNode;
                }
            }
            else
            {
                // An operator that binds as tightly or tighter takes the current right operand as
                // its left child: "A OR B AND C" becomes OR(A, AND(B, C)), and "A AND B AND C"
                // groups to the right as AND(A, AND(B, C)).
                newNode.LeftNode = currentNode.RightNode;
                currentNode.RightNode = newNode;
                newNode.ParentNode = currentNode;
            }

            return newNode;
        }

        private static Nodes.OperatorNode AddExpression(Nodes.OperatorNode currentNode, Tokens.ExpressionToken expressionToken, System.Collections.Generic.Dictionary<string, bool> variables)
        {
            // A bracketed group is built as its own tree and attached as one operand; a group with
            // no operator, such as "(A)", is attached as its single operand.
            var tree = new ExpressionTree(expressionToken, variables);
            var expressionNode = tree.RootNode is Nodes.DummyOperatorNode ? tree.RootNode.LeftNode : tree.RootNode;

            if (currentNode.LeftNode == null)
            {
                currentNode.LeftNode = expressionNode;
            }
            else
            {
                currentNode.RightNode = expressionNode;
            }

            return currentNode;
        }

        #endregion
    }
}
