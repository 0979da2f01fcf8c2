// Stand-in for Java.Interop's JniPeerMembers: with no JVM, the calls made through it are recorded, not run.
using System;
using System.Collections.Generic;

namespace Java.Interop
{
    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods();
        }

        public string JniPeerTypeName { get; }

        public Type ManagedPeerType { get; }

        public JniType JniPeerType { get; }

        public JniInstanceMethods InstanceMethods { get; }

        public sealed class JniInstanceMethods
        {
            private readonly List<JniInvocation> invocations = new List<JniInvocation>();

            internal JniInstanceMethods()
            {
            }

            /// <summary>
            /// The calls made through these members, oldest first.
            /// </summary>
            public IList<JniInvocation> Invocations
            {
                get
                {
                    lock (invocations)
                        return invocations.ToArray();
                }
            }

            /// <summary>
            /// Creates the Java object: it gets a new handle, and the constructor call is recorded.
            /// </summary>
            public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
            {
                JniObjectReference instance = JniObjectReference.CreateNew();
                Record("<init>", constructorSignature, instance.Handle);
                return instance;
            }

            /// <summary>
            /// The constructor already ran in StartCreateInstance.
            /// </summary>
            public unsafe void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
            {
            }

            /// <summary>
            /// encodedMember is "name.signature", such as "stop.()V".
            /// </summary>
            public unsafe void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            {
                int dot = encodedMember.IndexOf('.');
                Record(encodedMember.Substring(0, dot), encodedMember.Substring(dot + 1), self.PeerReference.Handle);
            }

            private void Record(string name, string signature, IntPtr self)
            {
                lock (invocations)
                    invocations.Add(new JniInvocation(name, signature, self));
            }
        }
    }
}
