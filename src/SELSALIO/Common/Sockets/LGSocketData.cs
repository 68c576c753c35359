/*
 * Holds one frame's bytes as a fresh copy. load copies the first length bytes and, when end is
 * true, adds a trailing 0, so 3 bytes become 4; loadBytes always adds it. length must not exceed
 * data.Length.
 */
namespace SELSALIO.Common.Sockets {
    public class LGSocketData {
        public byte[] m_data;
        public object m_object;

        public LGSocketData() {
            m_data = null;
        }

        public virtual bool load(byte[] data, int length, bool end) {
            if(length < 1 || data == null)
                return false;
            int count = end ? length + 1 : length;
            m_data = new byte[count];
            for(int i = 0; i < length; i++)
                m_data[i] = data[i];
            if(end) {
                m_data[length] = 0;
            }
            return m_data != null;
        }

        public virtual bool loadBytes(byte[] data) {
            if(data == null)
                return false;
            int count = data.Length + 1;
            m_data = new byte[count];
            for(int i = 0; i < data.Length; i++)
                m_data[i] = data[i];
            m_data[data.Length] = 0;
            return m_data != null;
        }

        public virtual bool complete() {
            return m_data != null;
        }
    }
}
