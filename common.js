function SignOff() { window.top.location.href = '/Default.aspx'; }
function height() { if (window.frameElement) window.frameElement.style.height = (document.body.scrollHeight + 40) + 'px'; }
