/*
 * Pairs a term with a suggested word form and compares instances by value. NoSuggestion is a
 * shared instance with both parts null.
 */
using System;
namespace Soltenor.Core.Checking.Errors 
{ 
    public class WordFormSuggestion
    { 
        public string Term { get; private set; }
        public string Value { get; private set; }

        public WordFormSuggestion(string term, string value) 
        {
            Term = term; 
            Value = value;
        } 
        

        public static WordFormSuggestion NoSuggestion = new WordFormSuggestion(null, null);

        public override int GetHashCode()
        {
            if (Term != null && Value != null)
                return Term.GetHashCode() ^ Value.GetHashCode();

            return base.GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var other = obj as WordFormSuggestion;

            if (other == null)
            {
                return false;
            }

            // String == compares by value and treats two nulls as equal, so any two instances with
            // null Term and Value, NoSuggestion included, are equal.
            return other.Term == Term && other.Value == Value;
        }
    } 
}
