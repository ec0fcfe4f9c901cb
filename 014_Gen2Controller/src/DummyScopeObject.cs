/*
 * A dynamic object whose overrides for member get and set, index get and set, invocation, member
 * invocation and instance creation each throw DummyScopeObjectException. Any of these operations
 * from a script therefore fails at once. Operations it does not override, such as conversions and
 * operators, keep DynamicObject's default handling.
 */
using System.Dynamic;
using Microsoft.Scripting.Utils;

namespace Gen2Controller
{
    /// <summary>
    /// Represents a target scope that accepts anything, used for phony simulation of scripts
    /// </summary>
    public class DummyScopeObject : DynamicObject
    {
        /// <summary>
        /// Throwing, rather than returning false, means the caller gets DummyScopeObjectException
        /// instead of the binder's usual missing-member error.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            throw new DummyScopeObjectException();
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            throw new DummyScopeObjectException();           
        }

        public override bool TryCreateInstance(CreateInstanceBinder binder, object[] args, out object result)
        {
            throw new DummyScopeObjectException();            
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            throw new DummyScopeObjectException();
        }

        public override bool TrySetIndex(SetIndexBinder binder, object[] indexes, object value)
        {
            throw new DummyScopeObjectException();            
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            throw new DummyScopeObjectException();
        }

        public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
        {
            throw new DummyScopeObjectException();
        }
    }
}
