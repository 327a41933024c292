/*
 * An internal class whose only member is an empty constructor, so it holds no data.
 */
namespace VelveZo.Models
{
    class WorkSetMetaData
    {
        #region Constructors
        public WorkSetMetaData()
        {
        }
        #endregion

    }
}
