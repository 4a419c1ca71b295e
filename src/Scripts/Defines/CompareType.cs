namespace Scripts.Defines
{ 
    /// <summary>
    /// 比较类型
    /// </summary>
    [System.Flags]
    public enum CompareType
    {
        /// <summary>
        /// 相等
        /// </summary>
        Equal = 1,
        /// <summary>
        /// 大于
        /// </summary>
        Greater = 2,
        /// <summary>
        /// 小于
        /// </summary>
        Less = 4,
        /// <summary>
        /// 大于等于
        /// </summary>
        GreaterEqual = 2 | 1,
        /// <summary>
        /// 小于等于
        /// </summary>
        LessEqual = 4 | 1,
    }
}
