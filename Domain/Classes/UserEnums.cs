namespace Domain.Classes
{
    /// <summary>
    /// Indicates how many of the user's last passwords he cannot use, for when the new password is created.
    /// Ex.: without repetition = 0, cannot repeat the last password = 1, cannot repeat the last two = 2, cannot repeat the last three = 3
    /// </summary>
    public enum BlockPasswordRepeat
    {
        /// <summary>
        /// The numeric value is the count of recent passwords that may not be reused.
        /// </summary>
        never = 0,
        lastPassword = 1,
        twoLastPassword = 2,
        threeLastPassword = 3
    }

    /// <summary>
    /// Indicates the time issued after the last change to request a new change.
    /// 0 = three months, 1 = six months, 2 = never expires.
    /// </summary>
    public enum PasswordExpirationPeriod
    {
        /// <summary>
        /// The numeric values do not match the month counts; 2 means the password never expires.
        /// </summary>
        threeMonths = 0,
        sixMonths = 1,
        never = 2
    }
}
