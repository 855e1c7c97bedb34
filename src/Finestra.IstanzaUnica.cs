using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;

/// <summary>Il primo avvio tiene il mutex; il secondo lo trova già preso e richiama la finestra aperta.</summary>
static class IstanzaUnica {
  static Mutex _contrassegno;
  static EventWaitHandle _richiamo;

  [DllImport("user32.dll")]
  static extern bool AllowSetForegroundWindow(int processo);

  // un nome per utente Windows, così ogni utente ha la propria istanza
  static string Nome(string cosa) => "DragAndPrint." + cosa + "." + WindowsIdentity.GetCurrent().User?.Value;

  /// <summary>True se il mutex è stato preso ora, false se un'altra istanza è già aperta.</summary>
  public static bool PrimoAvvio() {
    try {
      // The mutex stays in a static field so it remains held while the process lives.
      _contrassegno = new Mutex(true, Nome("finestra"), out var libero);
      return libero;
    } catch {
      return true; // meglio due finestre che nessuna, se il mutex rifiuta
    }
  }

  public static void ChiamaQuelloAperto() {
    try {
      if (!EventWaitHandle.TryOpenExisting(Nome("mostra"), out var richiamo)) return; // la finestra appare da sé fra poco
      CediIlPrimoPiano();
      using (richiamo) richiamo.Set();
    } catch { }
  }

  // il richiamo lo spara un processo che non ha il primo piano; senza questo il primo lampeggia soltanto
  static void CediIlPrimoPiano() {
    var io = Environment.ProcessId;
    // Only processes with the same name as this one receive the foreground permission.
    foreach (var processo in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName)) {
      using (processo) {
        if (processo.Id != io) AllowSetForegroundWindow(processo.Id); // permette all'altra istanza di venire in primo piano
      }
    }
  }

  public static void Ascolta(Action mostra) {
    try {
      // AutoReset: each Set wakes a single wait and clears itself, so one second launch means one
      // mostra call.
      _richiamo = new EventWaitHandle(false, EventResetMode.AutoReset, Nome("mostra"));
    } catch {
      return;
    }
    // mostra runs on this background thread, so it must move any window work to the UI thread
    // itself. Being a background thread, it does not keep the process alive.
    new Thread(() => { while (true) { _richiamo.WaitOne(); mostra(); } }) { IsBackground = true, Name = "AscoltoAvvii" }.Start();
  }
}
