namespace RepackageMsix.Analysis
    {
    }
