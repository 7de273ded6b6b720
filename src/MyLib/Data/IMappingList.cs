/*
 * Indexed access to a list of mappable entities, by count and position.
 */
namespace MyLib.Data
{
    /// <summary>
    /// 可映射保存的实体列表
    /// </summary>
    public interface IMappingList
    {
        int Count { get; }

        IMappingEntity GetEntity(int i);
    }
}
