namespace msclr
{
    namespace interop
    {
        /// <summary>
        /// Base of the objects a marshal_context keeps for clean-up.
        /// </summary>
        internal abstract class context_node_base
        {
        }
    }
}
