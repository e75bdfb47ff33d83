/* Stands in for the Windows shell's shell32.dll: there is no shell here whose icons SHChangeNotify could refresh. */
void SHChangeNotify(unsigned int wEventId, unsigned int uFlags, void *dwItem1, void *dwItem2)
{
}
