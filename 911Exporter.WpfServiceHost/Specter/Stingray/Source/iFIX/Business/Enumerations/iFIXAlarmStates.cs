namespace Specter.Stingray.Source.iFIX.Business.Enumerations
{
    /// <summary>
    /// Every member has an explicit value, so casting an integer code to this enum depends on
    /// these exact numbers. Reordering members changes nothing, but editing a value changes which
    /// name a code maps to. All values are distinct, so ToString and Enum.Parse stay unambiguous;
    /// keep them distinct. Ok is 0, so a default or never-assigned value reads as Ok. A code that
    /// matches no member casts without error but has no name, and Enum.IsDefined returns false for
    /// it.
    /// </summary>
    public enum iFIXAlarmStates
    {
        /// <summary>
        /// Tag is within acceptable limits
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Tag has fallen below low, low limit
        /// </summary>
        LoLo = 1793,

        /// <summary>
        /// Tag has fallen below low limit
        /// </summary>
        Lo = 1538,

        /// <summary>
        /// Tag has gone over high limit
        /// </summary>
        Hi = 1539,

        /// <summary>
        /// Tag has gone over high, high limit
        /// </summary>
        HiHi = 1796,

        /// <summary>
        /// Tag is in a high rate of rise alarm condition
        /// </summary>
        Rate = 1541,

        /// <summary>
        /// Tag is in change of state alarm condition
        /// </summary>
        ChangeOfState = 1798,

        /// <summary>
        /// Tag is in change from normal alarm condition
        /// </summary>
        ChangeFromNormal = 1799,

        /// <summary>
        /// Tag is in deviation alarm condition
        /// </summary>
        Deviation = 1288,

        /// <summary>
        /// Tag is in floating error alarm condition
        /// </summary>
        FloatError = 2185,

        /// <summary>
        /// Tag is in manual alarm condition
        /// </summary>
        Manual = 4106,

        /// <summary>
        /// Alarms are disabled
        /// </summary>
        AlarmsDisabled = 267,

        /// <summary>
        /// Alarm is in general error alarm condition
        /// </summary>
        GeneralError = 2060,

        /// <summary>
        /// There is any and all alarms to this tag
        /// </summary>
        Any = 2061,

        /// <summary>
        /// Alarm is classified as a new alarm
        /// </summary>
        New = 2062,

        /// <summary>
        /// Alarm is in a timeout condition
        /// </summary>
        Timeout = 1807,

        /// <summary>
        /// There has been a SQL related error
        /// </summary>
        SqlLog = 1808,

        /// <summary>
        /// There has been an invalid SQL command encountered
        /// </summary>
        SqlCommandInvalid = 1553,

        /// <summary>
        /// There has been a data comparison in SQL
        /// </summary>
        SqlDataMismatch = 1298,

        /// <summary>
        /// There has been a read error in the SQL command
        /// </summary>
        FieldReadError = 1043,

        /// <summary>
        /// There has been a write error in the SQL command
        /// </summary>
        FieldWriteError = 1044,

        /// <summary>
        /// There has been a general I/O failure
        /// </summary>
        IOFailure = 4288,

        /// <summary>
        /// Tag is in an open circuit alarm condition
        /// </summary>
        OpenCircuit = 4289,

        /// <summary>
        /// Tag has fallen into a out of range, under range alarm condition
        /// </summary>
        UnderRange = 4162,

        /// <summary>
        /// Tag has raised to an out of range, over range alarm condition
        /// </summary>
        OverRange = 4163,

        /// <summary>
        /// Tag is in an out of range alarm condition
        /// </summary>
        OutOfRange = 4292,

        /// <summary>
        /// Tag is in a communication failure alarm condition
        /// </summary>
        CommFailure = 4293,

        /// <summary>
        /// Tag is in a device failure alarm condition
        /// </summary>
        DeviceFailure = 4294,

        /// <summary>
        /// Tag is on a failed station
        /// </summary>
        StationFailure = 4295,

        /// <summary>
        /// An attempt to access the server has been denied
        /// </summary>
        AccessDenied = 4296,

        /// <summary>
        /// Data is not available for the block
        /// </summary>
        NoData = 4297,

        /// <summary>
        /// Extended data is not available fot the block
        /// </summary>
        NoXData = 4298
    }
}
