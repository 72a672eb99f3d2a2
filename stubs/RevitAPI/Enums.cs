/*
 * Stand-in for the Revit API enumerations the add-in and CyveVik name. Values are the stand-in's
 * own. DisplayUnitType's named members take 0..86, so none of them meets the numeric case labels
 * (87..153, 191) or the 189 that ImperialDutRatio is given.
 */
namespace Autodesk.Revit.DB
{
    public enum DisplayUnitType
    {
        DUT_ACRES, DUT_AMPERES, DUT_ATMOSPHERES, DUT_BARS, DUT_BRITISH_THERMAL_UNITS, DUT_BRITISH_THERMAL_UNITS_PER_HOUR,
        DUT_BRITISH_THERMAL_UNITS_PER_SECOND, DUT_CALORIES, DUT_CALORIES_PER_SECOND, DUT_CANDELAS, DUT_CANDELAS_PER_SQUARE_METER, DUT_CANDLEPOWER,
        DUT_CELSIUS, DUT_CENTIMETERS, DUT_CENTIMETERS_PER_MINUTE, DUT_CUBIC_CENTIMETERS, DUT_CUBIC_FEET, DUT_CUBIC_FEET_PER_MINUTE,
        DUT_CUBIC_INCHES, DUT_CUBIC_METERS, DUT_CUBIC_METERS_PER_HOUR, DUT_CUBIC_METERS_PER_SECOND, DUT_CUBIC_MILLIMETERS, DUT_CUBIC_YARDS,
        DUT_CYCLES_PER_SECOND, DUT_DECIMAL_DEGREES, DUT_DECIMAL_FEET, DUT_DECIMAL_INCHES, DUT_DEGREES_AND_MINUTES, DUT_FAHRENHEIT,
        DUT_FEET_FRACTIONAL_INCHES, DUT_FEET_PER_MINUTE, DUT_FIXED, DUT_FOOTCANDLES, DUT_FOOTLAMBERTS, DUT_FRACTIONAL_INCHES,
        DUT_GALLONS_US, DUT_GALLONS_US_PER_HOUR, DUT_GALLONS_US_PER_MINUTE, DUT_GENERAL, DUT_HECTARES, DUT_HERTZ,
        DUT_HORSEPOWER, DUT_INCHES_OF_MERCURY, DUT_INCHES_OF_WATER, DUT_INCHES_OF_WATER_PER_100FT, DUT_JOULES, DUT_KELVIN,
        DUT_KILOAMPERES, DUT_KILOCALORIES, DUT_KILOCALORIES_PER_SECOND, DUT_KILOGRAMS_PER_CUBIC_METER, DUT_KILOPASCALS, DUT_KILOVOLTS,
        DUT_KILOVOLT_AMPERES, DUT_KILOWATTS, DUT_KILOWATT_HOURS, DUT_LITERS, DUT_LITERS_PER_SECOND, DUT_LUMENS,
        DUT_LUX, DUT_MEGAPASCALS, DUT_METERS, DUT_METERS_CENTIMETERS, DUT_METERS_PER_SECOND, DUT_MILLIAMPERES,
        DUT_MILLIMETERS, DUT_MILLIMETERS_OF_MERCURY, DUT_MILLIVOLTS, DUT_PASCALS, DUT_PASCALS_PER_METER, DUT_PERCENTAGE,
        DUT_POUNDS_FORCE_PER_SQUARE_INCH, DUT_POUNDS_MASS_PER_CUBIC_FOOT, DUT_POUNDS_MASS_PER_CUBIC_INCH, DUT_RANKINE, DUT_SQUARE_CENTIMETERS, DUT_SQUARE_FEET,
        DUT_SQUARE_INCHES, DUT_SQUARE_METERS, DUT_SQUARE_MILLIMETERS, DUT_THERMS, DUT_VOLTS, DUT_VOLT_AMPERES,
        DUT_WATTS, DUT_WATTS_PER_SQUARE_FOOT, DUT_WATTS_PER_SQUARE_METER,
    }

    public enum BuiltInCategory { OST_Walls, OST_Doors, OST_Windows, OST_StructuralFraming }

    /// <summary>FAMILY_WIDTH_PARAM and FAMILY_HEIGHT_PARAM are a door or window type's size.</summary>
    public enum BuiltInParameter { ALL_MODEL_TYPE_NAME = -1, FAMILY_WIDTH_PARAM = -2, FAMILY_HEIGHT_PARAM = -3 }

    public enum BuiltInParameterGroup { INVALID = -1 }

    public enum StorageType { Integer, Double, String, ElementId }

    public enum MaterialFunctionAssignment { Structure, Insulation }

    public enum ShellLayerType { Interior, Exterior }

    public enum WallFunction { Interior, Exterior }

    /// <summary>Hosted: placed at a point in a host, as doors and windows are.</summary>
    public enum FamilyPlacementType { Hosted, CurveBased, CurveDrivenStructural }

    public enum FailureSeverity { Warning, Error }

    public enum FailureResolutionType { DeleteElements }

    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack }

    public enum CompoundStructureError { LayerWidthNotPositive, NoCoreLayer }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>Keeps the namespace, which CyveVik imports, in the assembly.</summary>
    internal class NamespacePlaceholder { }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>Keeps the namespace, which CyveVik imports, in the assembly.</summary>
    internal class NamespacePlaceholder { }
}
