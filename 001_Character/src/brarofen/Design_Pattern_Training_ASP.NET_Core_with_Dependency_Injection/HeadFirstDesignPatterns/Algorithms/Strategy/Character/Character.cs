namespace HeadFirstDesignPatterns.Strategy.Character
{
    /// <summary>
    /// Character类
    /// </summary>
    public class Character
    {
        /// <summary>
        /// Character类的构造函数
        /// </summary>
        public Character()
        {
        }
    }
}
