// Stand-in for the outside API's data values.
namespace NationalInstruments.VeriStand.Data
{
    public abstract class DataValue
    {
    }

    public class DoubleValue : DataValue
    {
        /// <summary>
        /// Always 0 in this stub, since nothing sets it, unlike the library's DoubleValue, which is
        /// built with its value.
        /// </summary>
        public double Value { get; }
    }

    public class BooleanValue : DataValue
    {
        public BooleanValue(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class DataArray
    {
        public DataArray(double[] values)
        {
            Values = values;
        }

        public double[] Values { get; }
    }
}
