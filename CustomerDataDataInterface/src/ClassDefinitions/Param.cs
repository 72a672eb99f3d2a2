/*
 * Describes one parameter value in the customer data tree, with ValType naming how its Value text
 * is typed.
 */
using System;

namespace ClassDefinitions
{
    /// <summary>
    /// Member order fixes the numbers 0 to 6 that match the stored ValueType codes.
    /// </summary>
    public enum ValType
    {
        StringType,
        IntType,
        DecimalType,
        BooleanType,
        GuidType,
        ImagePathType,
        PDFUrlType,
    }

    public class Param
    {
        public Guid ParameterId { get; set; }

        public String Name { get; set; }

        public String Value { get; set; }

        public ValType Type { get; set; }

        public int RevitGroupId { get; set; }

        public int InstanceType { get; set; }

        public long SubgroupId { get; set; }
    }
}
