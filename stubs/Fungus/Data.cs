// Stand-in for the Fungus storytelling library, this project's fork (outside code): literal values
// of command fields.
using System;

namespace Fungus
{
    [Serializable]
    public struct IntegerData
    {
        public int integerVal;

        public IntegerData(int v)
        {
            integerVal = v;
        }

        public int Value { get { return integerVal; } set { integerVal = value; } }
    }

    [Serializable]
    public struct BooleanData
    {
        public bool booleanVal;

        public BooleanData(bool v)
        {
            booleanVal = v;
        }

        public bool Value { get { return booleanVal; } set { booleanVal = value; } }
    }
}
