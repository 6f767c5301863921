/*
 * Stand-in for the Windows shell's SHChangeNotify (shell32.dll), which RegistryHelper calls
 * through DllImport after it changes file associations. Off Windows there is no shell to tell,
 * so this does nothing; the test project builds it as libshell32.so for Mono to load.
 */
void SHChangeNotify(unsigned int wEventId, unsigned int uFlags, void *dwItem1, void *dwItem2)
{
}
