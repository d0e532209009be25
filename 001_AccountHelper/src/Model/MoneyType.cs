namespace AccountHelper.Model
{
    /// <summary>
    /// 资金类型
    /// </summary>
    public enum MoneyType
    {
        /// <summary>
        /// 支出
        /// </summary>
        Cost,
        /// <summary>
        /// 收入
        /// </summary>
        Charge
    }
}
