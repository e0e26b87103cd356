// INTERIM: entry point while Program.cs is out of the build; removed when it joins.
static class InterimProgram
{
    static void Main()
    {
    }
}
