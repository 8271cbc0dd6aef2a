namespace HncFinder
{
    /// <summary>
    /// The result tabs in their page order; the indexer's result lists and the saved column
    /// visibility are numbered the same way.
    /// </summary>
    enum TabType
    {
        TotalTab = 0,
        DocTab,
        FileTab,
        FolderTab
    }
}
