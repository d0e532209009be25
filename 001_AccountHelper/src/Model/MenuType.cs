namespace AccountHelper.Model
{
    /// <summary>
    /// 菜单类型
    /// </summary>
    public enum MenuType
    {
        /// <summary>
        /// 新建
        /// </summary>
        New,
        /// <summary>
        /// 我的账户
        /// </summary>
        Account,
        /// <summary>
        /// 发送邮件
        /// </summary>
        Mail,
        /// <summary>
        /// 查看图表
        /// </summary>
        Chart,
        /// <summary>
        /// 设置
        /// </summary>
        Setting,
        /// <summary>
        /// 关于
        /// </summary>
        About
    }
}
