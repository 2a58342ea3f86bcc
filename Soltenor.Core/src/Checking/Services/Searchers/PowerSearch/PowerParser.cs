/*
 * Turns a power-search pattern into a tree of nodes. PowerScanner splits the pattern into lexemes,
 * and a shunting-yard pass keeps two stacks: one of pending operators and one of built nodes. Each
 * term becomes a node from RegexNodeFactory, and operators combine the nodes into AndNode, OrNode
 * or an inverted node. Parentheses group nodes. Detected syntax errors raise PowerParseException,
 * and a successful parse leaves one node, which is the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes;

namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch
{
	public class PowerParser
	{
		private readonly SearchOptions _options;
		private readonly RegexNodeFactory _predicateFactory;

		public static IPowerNode Parse(SearchOptions options)
		{
			var parser = new PowerParser(options);
			return parser.Parse();
		}

		private PowerParser(SearchOptions options)
		{
			_options = options;
			_predicateFactory = new RegexNodeFactory(options.Clone());
		}

		private IPowerNode Parse()
		{
			var lexemes = PowerScanner.Scan(_options.Pattern).ToArray();

			// Any whitespace run scans as an And or Or lexeme, so two adjacent terms mean nothing
			// separated them. For example "a"b scans as the terms a and b and is rejected.
			for (int i = 0; i < lexemes.Length - 1; i++)
			{
				if (lexemes[i].Type == PowerLexemeType.Plain && lexemes[i + 1].Type == PowerLexemeType.Plain)
				{
					throw new PowerParseException(Resources.Search.PowerParseWhitespaceMissing);
				}
			}

			var operators = new Stack<PowerLexemeType>();
			var arguments = new Stack<PowerNodeBase>();

			foreach (var lexeme in lexemes)
			{
				switch (lexeme.Type)
				{
					case PowerLexemeType.Unknown:
						throw new PowerParseException(Resources.Search.PowerParseUnknownLexeme);

					case PowerLexemeType.Plain:
						arguments.Push(_predicateFactory.Create(lexeme.Value));
						break;

					case PowerLexemeType.Not:
					case PowerLexemeType.And:
					case PowerLexemeType.Or:
						// Pending operators whose enum value is not greater than the new one are
						// applied first. Equal values pop, so a b c groups as (a b) c.
						while (CanPushByPrecedence(operators, lexeme.Type) == false)
						{
							DoOperator(operators.Pop(), arguments);
						}
						operators.Push(lexeme.Type);
						break;

					case PowerLexemeType.Open:
						operators.Push(lexeme.Type);
						break;

					case PowerLexemeType.Close:
						// Applies operators back to the matching Open. If the stack empties
						// without one, opened stays false and the pattern is rejected, as in a b).
						bool opened = false;
						while (operators.Count > 0)
						{
							var op = operators.Pop();
							if ((opened = (op == PowerLexemeType.Open)) || operators.Count == 0)
							{
								break;
							}
							DoOperator(op, arguments);
						}

						if (opened == false)
						{
							throw new PowerParseException(Resources.Search.PowerParseUnmatchedClosingParenthesis);
						}
						break;

					default:
						throw new ArgumentOutOfRangeException("Lexeme type");
				}
			}

			// Applies every leftover operator. An Open still on the stack means a parenthesis was
			// never closed, as in (a b.
			while (operators.Count > 0)
			{
				var op = operators.Pop();
				if (op == PowerLexemeType.Open)
				{
					throw new PowerParseException(Resources.Search.PowerParseUnmatchedOpeningParenthesis);
				}
				DoOperator(op, arguments);
			}

			// Operators that lack operands fail in DoOperator, and surplus nodes fail here. For
			// example (a)(b) leaves two nodes.
			if (arguments.Count != 1)
			{
				throw new PowerParseException(Resources.Search.PowerParserParsingError);
			}

			return arguments.Pop();
		}

		/// <summary>
		/// Precedence is the declaration order of PowerLexemeType's values. An empty stack accepts
		/// any operator.
		/// </summary>
		private static bool CanPushByPrecedence(Stack<PowerLexemeType> operators, PowerLexemeType op)
		{
			if (operators.Count == 0)
			{
				return true;
			}

			return op < operators.Peek();
		}

		/// <summary>
		/// Not replaces the top node with its Inverse. And and Or pop right before left because the
		/// right operand was pushed last, so a b gives AndNode(a, b).
		/// </summary>
		private static void DoOperator(PowerLexemeType op, Stack<PowerNodeBase> arguments)
		{
			switch (op)
			{
				case PowerLexemeType.Not:
					if (arguments.Count == 0)
					{
						throw new PowerParseException(Resources.Search.PowerParserNothingToInverse);
					}

					var argument = arguments.Pop();
					arguments.Push(argument.Inverse());
					break;

				case PowerLexemeType.And:
				case PowerLexemeType.Or:
					if (arguments.Count < 2)
					{
						throw new PowerParseException(Resources.Search.PowerParserNotEnoughArgumentsForBinary);
					}

					var right = arguments.Pop();
					var left = arguments.Pop();
					arguments.Push(op == PowerLexemeType.Or ? (PowerNodeBase)new OrNode(left, right) : new AndNode(left, right));
					break;

				default:
					throw new ArgumentOutOfRangeException("op");
			}
		}
	}

	public class PowerParseException : Exception
	{
		public PowerParseException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// Handlers for PowerParseException also catch this type.
	/// </summary>
	public class PowerParseRegexException : PowerParseException
	{
		public PowerParseRegexException(string message)
			: base(message)
		{
		}
	}
}
