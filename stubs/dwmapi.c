/* Stand-in di dwmapi.dll per Mono su Linux: la sola funzione che TavolozzaFinestra.BarraTitolo
   chiama. Qui non c'è il gestore delle finestre di Windows, quindi non fa nulla e restituisce 0 (S_OK). */
int DwmSetWindowAttribute(void *finestra, int attributo, const void *valore, int misura) {
  return 0;
}
