/* Stand-in for the Windows host's user32.dll (built as libuser32.so, which Mono loads for
   DllImport("user32.dll")): only SetProcessDPIAware, which SyreMex's Program.Main calls first.
   There is no DPI virtualisation to leave here, so it succeeds (returns TRUE). */
int SetProcessDPIAware(void)
{
    return 1;
}
