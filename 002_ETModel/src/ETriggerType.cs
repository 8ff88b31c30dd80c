/*
 * Trigger modes; the first member, value 0, is the default for new fields.
 */
namespace ETModel
{
    public enum ETriggerType
    {
        一直,
        默认触发,
        默认不触发,
    }
}
