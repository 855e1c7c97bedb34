/*
 * Runs an Office conversion callback on a background thread while the caller blocks, with a
 * semaphore allowing at most two at once. Once the callback signals its PDF is ready, later
 * exceptions are only logged; earlier ones are rethrown to the caller with their original stack.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

internal static class LavoroOffice
{
    // Al massimo due conversioni Office contemporanee
    private static readonly SemaphoreSlim _istanze = new SemaphoreSlim(2, 2);

    public static void Esegui(Action<Action> conversione)
    {
        // The slot is released by the worker's finally, or below if Start fails.
        _istanze.Wait();

        // Serve per sapere se la conversione ha prodotto il PDF, anche se Excel/Word dà errore
        // mentre chiude il file
        object lucchetto = new object();
        ManualResetEventSlim segnale = new ManualResetEventSlim(false);
        Exception errore = null;
        bool pronto = false;

        Thread thread = new Thread(() =>
        {
            try
            {
                conversione(() =>
                {
                    lock (lucchetto) { pronto = true; }
                    segnale.Set();
                });
            }
            catch (Exception ex)
            {
                bool sommerso;
                lock (lucchetto)
                {
                    // Read under the same lock that sets pronto, so an error is fatal only if it
                    // came before the ready signal.
                    sommerso = pronto;
                    if (!pronto) errore = ex;
                }
                // Se il PDF è pronto quest'errore è di solito in chiusura.
                if (sommerso) Registro.Scrivi("Pulizia di Office non riuscita", ex);
            }
            finally
            {
                segnale.Set();
                _istanze.Release();
            }
        })
        {
            IsBackground = true,
            Name = "Office"
        };

        try
        {
            thread.Start();
        }
        catch
        {
            _istanze.Release();
            throw;
        }

        // May return while the worker is still cleaning up.
        segnale.Wait();
        Exception ex2;
        lock (lucchetto) { ex2 = errore; }
        if (ex2 != null)
            ExceptionDispatchInfo.Capture(ex2).Throw();
    }

    /// <summary>
    /// Releases each COM object, ignoring non-COM values and errors, then forces a collection.
    /// </summary>
    public static void Libera(params object[] oggetti)
    {
        foreach (object oggetto in oggetti)
        {
            try
            {
                if (oggetto != null && Marshal.IsComObject(oggetto))
                    Marshal.ReleaseComObject(oggetto);
            }
            catch { }
        }

        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
}
