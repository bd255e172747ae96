// Заглушка хаба: стоит на месте встроенного хаба робототехники, которого на этой машине нет.
// hub <порт>: принимает кадры команд на 127.0.0.1:<порт> и отвечает на каждый.
// events <адрес> <порт> "<кадр hex>" ...: шлёт кадры событий слушателю DeviceManager.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace HubStub
{
    static class Program
    {
        static readonly byte[] AnswerOk = { 0, 0, 0, 0, 0x41 };
        static readonly byte[] AnswerBad = { 0, 0, 0, 0, 0x4E };

        static int Main(string[] args)
        {
            if (args.Length >= 2 && args[0] == "hub")
            {
                TcpListener lsnr = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
                lsnr.Start();
                Console.WriteLine("Хаб слушает {0}", lsnr.LocalEndpoint);
                while (true)
                {
                    Socket s = lsnr.AcceptSocket();
                    new Thread(() => Serve(s)).Start();
                }
            }
            if (args.Length >= 3 && args[0] == "events")
            {
                using (TcpClient client = new TcpClient(args[1], int.Parse(args[2])))
                {
                    foreach (string frame in args.Skip(3))
                    {
                        byte[] data = frame.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(b => Convert.ToByte(b, 16)).ToArray();
                        client.GetStream().Write(data, 0, data.Length);
                        Console.WriteLine("Событие: {0}", Hex(data));
                        Thread.Sleep(1000);
                    }
                }
                return 0;
            }
            Console.WriteLine("hub <порт> | events <адрес> <порт> \"<кадр hex>\" ...");
            return 2;
        }

        static void Serve(Socket s)
        {
            Console.WriteLine("Подключение с {0}", s.RemoteEndPoint);
            byte[] buf = new byte[4096];
            int rec;
            try
            {
                while ((rec = s.Receive(buf)) > 0)
                {
                    byte[] frame = buf.Take(rec).ToArray();
                    bool ok = frame.Aggregate(0, (x, b) => x ^ b) == 0;
                    byte[] answer = ok ? AnswerOk : AnswerBad;
                    s.Send(answer);
                    Console.WriteLine("Кадр {0}, контрольная сумма {1}, ответ {2}", Hex(frame), ok ? "верна" : "неверна", Hex(answer));
                }
                Console.WriteLine("Отключение");
            }
            catch (SocketException err)
            {
                Console.WriteLine("Ошибка соединения: {0}", err.Message);
            }
            s.Close();
        }

        static string Hex(byte[] data)
        {
            return BitConverter.ToString(data).Replace('-', ' ');
        }
    }
}
