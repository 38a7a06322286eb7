namespace LibufunWrapper
{
    /// <summary>
    /// Native singly linked list node; it must keep the native field order to be read through a
    /// pointer.
    /// </summary>
    internal struct uf_list_s
    {
        public uint eid;            /* internal eid as tag_t to avoid allocation of UF_UNDO  */
                                    /* id for this object, used in creating boundary dirty   */
                                    /* object list */
        public unsafe uf_list_s* next;  /* pointer to next item in local structure.              */
                                        /*   (null=last item)                                    */
    }
}
