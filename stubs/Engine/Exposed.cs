// Stand-in for Unity's engine: exposed references (PropertyName, IExposedPropertyTable, ExposedReference).
namespace UnityEngine
{
    /// <summary>
    /// Compares the names as strings, while Unity's PropertyName compares an integer id hashed from
    /// the name.
    /// </summary>
    public struct PropertyName
    {
        private readonly string m_name;

        public PropertyName(string name)
        {
            m_name = name ?? "";
        }

        public static implicit operator PropertyName(string name) { return new PropertyName(name); }
        public static bool operator ==(PropertyName a, PropertyName b) { return (a.m_name ?? "") == (b.m_name ?? ""); }
        public static bool operator !=(PropertyName a, PropertyName b) { return !(a == b); }

        public override bool Equals(object other)
        {
            return other is PropertyName && this == (PropertyName)other;
        }

        public override int GetHashCode()
        {
            return (m_name ?? "").GetHashCode();
        }

        public override string ToString()
        {
            return m_name ?? "";
        }
    }

    public interface IExposedPropertyTable
    {
        void SetReferenceValue(PropertyName id, Object value);
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                bool valid;
                Object value = resolver.GetReferenceValue(exposedName, out valid);
                if (valid)
                {
                    return value as T;
                }
            }
            return defaultValue as T;
        }
    }
}
