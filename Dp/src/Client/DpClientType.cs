namespace Dp.Client
{
    /// <summary>
    /// Types of supported Data Protection clients
    /// </summary>
    public enum DpClientType
    {
        /// <summary>
        /// Data Protection for Sql
        /// </summary>
        SqlServer = 0,
        /// <summary>
        /// Data Protection for Exchange
        /// </summary>
        ExchangeServer,
        /// <summary>
        /// Data Protection for File System (Dp/FS)
        /// </summary>
        FileSystem
    }
}
