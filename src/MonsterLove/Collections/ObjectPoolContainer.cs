/*
 * Wraps one pooled item with a Used flag: Consume marks it taken and Release marks it free,
 * without touching the item itself.
 */
namespace MonsterLove.Collections
{
    public class ObjectPoolContainer<T>
    {
        private T item;

        public bool Used { get; private set; }

        public void Consume()
        {
            Used = true;
        }

        public T Item
        {
            get { return item; }
            set { item = value; }
        }

        public void Release()
        {
            Used = false;
        }
    }
}
