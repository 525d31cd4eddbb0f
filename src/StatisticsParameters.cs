/*
 * Typed key/value bag passed along with events, holding either integers or strings. Setters
 * replace any existing entry with the same key. accumulatedValue is a separate slot that the Log
 * provider prints as a sum and the Firebase provider ignores.
 */
using System;
using System.Collections.Generic;

public class StatisticsParameters
{

    // Parameters Types enum:
    public enum Type
    {
        Integer,
        String
    }

    // Parameter value:
    public class Value
    {
        /// <summary>
        /// This decides which of the two fields holds the value; the other keeps its default.
        /// </summary>
        public readonly Type type;
        public string stringValue;
        public int intValue;

        /// <summary>
        /// The private constructor means values can only be created through the two factories, so
        /// type and field always match.
        /// </summary>
        private Value(Type type)
        {
            this.type = type;
            this.stringValue = null;
            this.intValue = 0;
        }

        public static Value createInt(int val)
        {
            var ret = new Value(Type.Integer);
            ret.intValue = val;
            return ret;
        }
        public static Value createString(string val)
        {
            var ret = new Value(Type.String);
            ret.stringValue = val;
            return ret;
        }
    }

    // Parameters implementation:
    public readonly Dictionary<string, Value> values = new Dictionary<string, Value>();
    public Value accumulatedValue;

    public void setString(string key, string value)
    {
        // Uses the indexer, so a duplicate key overwrites the earlier value instead of throwing.
        this.values[key] = Value.createString(value);
    }

    public void setInt(string key, int value)
    {
        this.values[key] = Value.createInt(value);
    }
}
