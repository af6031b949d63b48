/*
 * スタンドイン: user32.dll（Mono にはない）。Windows 以外のビルドで libuser32.so として各 exe の隣に置かれ、
 * E START CENTER と RensaTra が DllImport する関数だけを持つ。ウィンドウ操作はせず、次の値を返す。
 */

/* 他プロセスのウィンドウを前面にできない: FALSE */
int SetForegroundWindow(void *hWnd)
{
    return 0;
}

/* 解放するマウスキャプチャはない: TRUE */
int ReleaseCapture(void)
{
    return 1;
}

/* メッセージは処理しない: 0 */
int SendMessage(void *hWnd, int msg, int wParam, int lParam)
{
    return 0;
}

/* DPI 対応の宣言は不要: TRUE */
int SetProcessDPIAware(void)
{
    return 1;
}
