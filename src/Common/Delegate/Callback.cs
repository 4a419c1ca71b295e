namespace CommonScripts.Common.Delegate
{
    /// <summary>
    /// Called for each item a ContentListHelper fill creates: the item's component, the caller's
    /// argument and the item's index.
    /// </summary>
    public delegate void Callback<T, V, IDX>(T instance, V arg, IDX index);
}
