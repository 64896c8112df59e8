public static class Windows
{
    // 팝업 등 창이 열려 있는지
    public static bool isShowing;
}
