namespace RepackageMsix
{
}
