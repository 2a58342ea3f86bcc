/*
 * Renders an exception and everything reachable from it as HTML sections and a matching list of
 * anchor links. Create picks a presenter subclass by the exception's runtime type, and each
 * presenter builds presenters for its inner, loader or composition-error exceptions through
 * CreateInternal. All presenters of one tree share a single IdDispatcher, so an exception object
 * always gets the same anchor id. Present writes a presenter's own section and then its
 * dependants' sections. PresentContents writes link items in that same depth-first order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorvilio.Utils
{
	public abstract class ExceptionPresenter
	{
		private class NullExceptionPresenter : ExceptionPresenter
		{
			public NullExceptionPresenter(IdDispatcher dispatcher) : base(dispatcher)
			{
				// The empty id and the Link override make a null entry render as plain "(null)"
				// text rather than an anchor, and Present writes no section for it.
				Id = "";
				Name = "(null)";
			}

			public override void Present(StringBuilder sb)
			{
			}

			protected override string Link
			{
				get { return Name; }
			}
		}

		private class CommonExceptionPresenter : ExceptionPresenter
		{
			private Exception Exception { get; set; }

			public CommonExceptionPresenter(Exception exception, IdDispatcher dispatcher) : base(dispatcher)
			{
				// Taking the id from the shared dispatcher means links built by other presenters
				// to this same exception object point at this section's anchor.
				Id = dispatcher.GetId(exception);
				Name = exception.GetType().Name;
				Exception = exception;
			}

			public override void Present(StringBuilder sb)
			{
				// This id is the target of the '#id' href that Link produces.
				sb.AppendFormat("<div id='{0}' class='exep'>", Id);
				PresentProlog(sb);
				sb.Append("</div>");
				// Dependants are appended after the closing div, so sections form a flat sequence
				// rather than nesting.
				PresentDepends(sb);
			}

			protected virtual IEnumerable<ExceptionPresenter> GetInnerExceptions()
			{
				// The iterator builds a fresh presenter on each enumeration, but its id stays
				// stable because the dispatcher caches it.
				if (Exception.InnerException != null)
					yield return CreateInternal(Exception.InnerException, Dispatcher);
			}

			protected virtual IEnumerable<ExceptionPresenter> GetDependantExceptions()
			{
				return GetInnerExceptions();
			}

			public override void PresentContents(StringBuilder sb)
			{
				// Recursion yields a flat run of li items in preorder, matching the order in which
				// Present writes sections.
				sb.Append("<li>").Append(Link).Append("</li>");
				foreach (var presenter in GetDependantExceptions())
					presenter.PresentContents(sb);
			}

			public virtual void PresentProlog(StringBuilder sb)
			{
				PresentMessage(sb);
				PresentInnerExceptions(sb);
				PresentStackTrace(sb);
			}

			protected void PresentMessage(StringBuilder sb)
			{
				sb.Append("<h2>").Append(Name).Append("</h2>")
					.Append("<h3>Message</h3>").Append("<pre>").Append(WebUtility.HtmlEncode(Exception.Message)).Append("</pre>");
			}

			protected void PresentInnerExceptions(StringBuilder sb)
			{
				sb.Append("<h3>Inner exceptions</h3>");
				// If there are no inner exceptions, Join appends nothing, the length is unchanged,
				// and the heading just written is cut off again.
				var length = sb.Length;
				sb.Append(string.Join(", ", GetInnerExceptions().Select(e=>e.Link)));
				if (sb.Length == length)
					sb.Length -= "<h3>Inner exceptions</h3>".Length;
			}

			protected void PresentStackTrace(StringBuilder sb)
			{
				sb.Append("<h3>Stack trace</h3>")
					.Append("<pre class='hightlight'>").Append(Exception.StackTrace).Append("</pre>");
			}

			public virtual void PresentDepends(StringBuilder sb)
			{
				foreach (var presenter in GetDependantExceptions())
					presenter.Present(sb);
			}
		}

		private class AggregateExceptionPresenter : CommonExceptionPresenter
		{
			private IEnumerable<ExceptionPresenter> InnerExceptions { get; set; }

			public AggregateExceptionPresenter(AggregateException exception, IdDispatcher dispatcher) : base(exception, dispatcher)
			{
				// The aggregate's whole InnerExceptions list replaces the single-InnerException
				// iterator, both for the heading links and as dependants.
				InnerExceptions = exception.InnerExceptions.ConvertAll(CreateInternal);
			}

			protected override IEnumerable<ExceptionPresenter> GetInnerExceptions()
			{
				return InnerExceptions;
			}
		}

		private class ExternalExceptionPresenter : CommonExceptionPresenter
		{
			private readonly int _errorCode;

			public ExternalExceptionPresenter(ExternalException exception, IdDispatcher dispatcher)
				: base(exception, dispatcher)
			{
				_errorCode = exception.ErrorCode;
			}

			public override void PresentProlog(StringBuilder sb)
			{
				PresentMessage(sb);
				// X formats the int's two's-complement bits, e.g. -2147467259 prints as
				// 0x80004005.
				sb.Append("<h3>Error code</h3>").Append("<pre>").AppendFormat("0x{0:X}", _errorCode).Append("</pre>");
				PresentInnerExceptions(sb);
				PresentStackTrace(sb);
			}
		}

		private class OomExceptionPresenter : CommonExceptionPresenter
		{
			private readonly long _workingSet;

			public OomExceptionPresenter(OutOfMemoryException exception, IdDispatcher dispatcher)
				: base(exception, dispatcher)
			{
				// Shifting by 20 divides by 1,048,576 and truncates, e.g. 157,286,400 bytes gives
				// 150; the value is sampled when the presenter is built.
				_workingSet = Environment.WorkingSet >> 20;
			}

			public override void PresentProlog(StringBuilder sb)
			{
				PresentMessage(sb);
				sb.Append("<h3>Working set</h3>").Append("<pre>").AppendFormat("{0} Mb", _workingSet).Append("</pre>");
				PresentInnerExceptions(sb);
				PresentStackTrace(sb);
			}
		}

		private class ReflectionExceptionPresenter : CommonExceptionPresenter
		{
			private ReflectionTypeLoadException ReflectionException { get; set; }
			private ExceptionPresenter[] LoaderExceptions { get; set; }

			public ReflectionExceptionPresenter(ReflectionTypeLoadException exception, IdDispatcher dispatcher)
				: base(exception, dispatcher)
			{
				ReflectionException = exception;
				// Null entries in LoaderExceptions become null presenters, whose Link is plain
				// text.
				LoaderExceptions = exception.LoaderExceptions.ConvertAll(CreateInternal);
			}

			public override void PresentProlog(StringBuilder sb)
			{
				PresentMessage(sb);
				PresentInnerExceptions(sb);
				PresentLoaderExceptions(sb);
				PresentStackTrace(sb);
			}

			private void PresentLoaderExceptions(StringBuilder sb)
			{
				if (LoaderExceptions.Length > 0)
					sb.Append("<h3>Loader exceptions</h3>");

				// The flag puts ", " only between items, never before the first.
				bool first = true;
				for (int i = 0; i < LoaderExceptions.Length; i++)
				{
					if (!first) sb.Append(", ");
					first = false;
					// Each loader exception is paired with the Types entry at the same index; a
					// null type prints as "(null)".
					var type = ReflectionException.Types[i];
					sb.Append(LoaderExceptions[i].Link).Append(" (").Append(type == null ? "(null)" : type.Name).Append(")");
				}
			}

			protected override IEnumerable<ExceptionPresenter> GetDependantExceptions()
			{
				// Loader-exception sections come after the inner-exception ones.
				return base.GetDependantExceptions().Concat(LoaderExceptions);
			}
		}

		private class CompositionExceptionPresenter : CommonExceptionPresenter
		{
			private readonly CompositionError[] _compositionErrors;
			private readonly ExceptionPresenter[] _errorExceptions;

			public CompositionExceptionPresenter(CompositionException exception, IdDispatcher dispatcher)
				: base(exception, dispatcher)
			{
				_compositionErrors = exception.Errors.ToArray();
				// _errorExceptions is index-aligned with _compositionErrors; an error without an
				// exception gets a null presenter.
				_errorExceptions = _compositionErrors.ConvertAll(e => CreateInternal(e.Exception));
			}

			public override void PresentProlog(StringBuilder sb)
			{
				PresentMessage(sb);
				PresentInnerExceptions(sb);
				PresentErrors(sb);
				PresentStackTrace(sb);
			}

			private void PresentErrors(StringBuilder sb)
			{
				// With no errors, neither heading nor table is written.
				if (_compositionErrors.Length == 0)
					return;
				sb.Append("<h3>Errors</h3>")
					.Append("<table class='error-table'><tr><th>Element</th><th>Description</th></tr>");
				for (int i = 0; i < _compositionErrors.Length; i++)
				{
					var error = _compositionErrors[i];
					var exception = _errorExceptions[i];
					sb.Append("<tr><td>").Append(exception.Link).Append("<br />").Append(error.Element.DisplayName).Append("</td>")
						.Append("<td><code>").Append(error.Description).Append("</code></td>");
				}
				sb.Append("</table>");
			}

			protected override IEnumerable<ExceptionPresenter> GetDependantExceptions()
			{
				return base.GetDependantExceptions().Concat(_errorExceptions);
			}
		}

		protected class IdDispatcher
		{
			/// <summary>
			/// Ids are cached per exception object. The counter is shared across all types, so a
			/// first IOException gets "IOException_1" and a following ArgumentException gets
			/// "ArgumentException_2".
			/// </summary>
			private readonly Dictionary<Exception, string> _cache = new Dictionary<Exception, string>();
			private int _maxNum;

			public string GetId(Exception e)
			{
				string id;
				if (_cache.TryGetValue(e, out id))
					return id;
				
				_maxNum++;
				id = e.GetType().Name + "_" + _maxNum.ToString("G");
				_cache.Add(e, id);
				return id;
			}
		}

		/// <summary>
		/// Handed to every presenter created for the same tree, so all of them draw ids from one
		/// cache.
		/// </summary>
		protected IdDispatcher Dispatcher;

		public abstract void Present(StringBuilder sb);
		protected string Id { get; set; }
		protected string Name { get; set; }

		protected virtual string Link
		{
			// For example, Id "IOException_1" and Name "IOException" give <a
			// href='#IOException_1'>IOException</a>.
			get { return string.Format("<a href='#{0}'>{1}</a>", Id, Name); }
		}

		public virtual void PresentContents(StringBuilder sb)
		{
		}

		protected ExceptionPresenter(IdDispatcher dispatcher)
		{
			Dispatcher = dispatcher;
		}

		public static ExceptionPresenter Create(Exception exception)
		{
			// Each call starts a new dispatcher, so numbering restarts at 1 for every report.
			return CreateInternal(exception, new IdDispatcher());
		}

		private static ExceptionPresenter CreateInternal(Exception exception, IdDispatcher dispatcher)
		{
			// The first matching check wins. Subclasses land on their base's presenter, e.g.
			// InsufficientMemoryException goes to the out-of-memory presenter, and anything
			// unmatched gets the common one.
			if (exception == null) return new NullExceptionPresenter(dispatcher);
			var externalException = exception as ExternalException;
			if (externalException != null) return new ExternalExceptionPresenter(externalException, dispatcher);
			var aggregateException = exception as AggregateException;
			if (aggregateException != null) return new AggregateExceptionPresenter(aggregateException, dispatcher);
			var reflectionException = exception as ReflectionTypeLoadException;
			if (reflectionException != null) return new ReflectionExceptionPresenter(reflectionException, dispatcher);
			var compositionException = exception as CompositionException;
			if (compositionException != null) return new CompositionExceptionPresenter(compositionException, dispatcher);
			var oomException = exception as OutOfMemoryException;
			if (oomException != null) return new OomExceptionPresenter(oomException, dispatcher);
			return new CommonExceptionPresenter(exception, dispatcher);
		}

		/// <summary>
		/// This instance overload can be passed as a method group to ConvertAll while keeping this
		/// tree's dispatcher.
		/// </summary>
		private ExceptionPresenter CreateInternal(Exception exception)
		{
			return CreateInternal(exception, Dispatcher);
		}
	}
}
