namespace HeadFirstDesignPatterns.Strategy.Character
{
    /// <summary>
    /// King类
    /// </summary>
    public class King
    {
        /// <summary>
        /// King类的构造函数
        /// </summary>
        public King()
        {
        }
    }
}
